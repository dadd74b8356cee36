/*
 * Represents an "addition" placed on a level-editor cell, as a type plus hit points. It reads and
 * writes the cell's "addition" JSON entry, offers an HP dropdown when the type allows more than
 * one HP, and shows the sprite named by type and hp.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
	public class LEAddition : LECellProperty
	{
		[SerializeField]
		private AdditionType _type;

		[SerializeField]
		private int _hp = 1;

		public override string PropertyName()
		{
			return "Addition";
		}

		public override bool Equals(LECellProperty other)
		{
			if (other is LEAddition)
			{
				var lep = other as LEAddition;
				// Two properties are equal only when both type and hp match.
				return lep._type == _type && lep._hp == _hp;
			}
			return false;
		}

		public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
		{
			PropertyDropdownView pView = null;
			var maxHp = GameConfig.GetMaxHP(_type);
			if (maxHp > 1)
			{
				pView = PropertyViewManager.Current.CreateDropdownView();
				var e = new UnityEngine.UI.Dropdown.DropdownEvent();
				e.AddListener((int index) =>
				{
					// Dropdown index 0 maps to hp 1, and _hp - 1 below converts back.
					_hp = 1 + index;
				});
				pView.SetView("HP", 1, maxHp, _hp - 1, e);
			}
			// The caller's includeTitle is overwritten, so the title appears only when an HP
			// dropdown exists.
			includeTitle = pView != null;
			var ret = base.GetPropertyInfoView(includeTitle);
			if (pView != null)
			{
				ret.Add(pView.transform as RectTransform);
			}
			return ret;
		}

		public override bool CopyFrom(LECellProperty other)
		{
			var o = other as LEAddition;
			if (o == null)
			{
				return false;
			}
			_type = o._type;
			_hp = o._hp;
			return base.CopyFrom(other);
		}



		public override bool CanDeserialize(MTJSONObject cellData)
		{
			return cellData["addition"] != null;
		}

		public override bool Deserialize(MTJSONObject cellData)
		{
			var jo = cellData["addition"];
			if (jo != null)
			{
				_type = (AdditionType)jo["type"].i;
				// A missing hp reads as 1, which matches Serialize omitting hp at 1.
				_hp = jo.GetInt("hp", 1);
				return base.Deserialize(cellData);
			}
			return false;
		}

		public override bool Serialize(MTJSONObject cellData)
		{
			var jo = cellData["addition"];
			// A missing or non-dictionary entry is replaced with a new dictionary.
			if (jo == null || !jo.isDict)
			{
				jo = MTJSONObject.CreateDict();
				cellData.Add("addition", jo);
			}
			jo.Set("type", (int)_type, true);
			// An hp of 1 or less is written by leaving the key out, and reading it back gives 1.
			if (_hp > 1)
			{
				jo.Set("hp", _hp, true);
			}
			else
			{
				jo.Remove("hp");
			}
			return base.Serialize(cellData);
		}

		public override void RemoveSelfFromCellData(MTJSONObject cellData)
		{
			cellData.Remove("addition");
		}

		protected override void UpdateView()
		{
			// For example, hp 2 looks up the sprite named by the type, then "_2".
			SetSprite(LEAssets.current.GetSprite(_type.ToString() + "_" + _hp));
			base.UpdateView();
		}
	}
}
