/*
 * Cutscene event that opens the skin customize panel for the serialized skin ID when triggered,
 * hides the black bar if it is showing, and finishes only when the panel raises Hided, then
 * unsubscribes.
 */
using System;
using QuabeRex.Utils;
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("UI", "Skin Customize Panel", CutsceneItemGenre.GlobalItem)]
	public class SkinCustomizePanelEvent : CinemaGlobalSpringEvent
	{
		[SerializeField]
		private string skinID = string.Empty;

		public override void SetDefaults()
		{
			base.SetDefaults();
			// Not skippable, because the event ends only through the panel's Hided callback.
			skippable = false;
		}

		protected override void OnTrigger()
		{
			ContentUIBase<SkinCustomizePanel>.Current.Show(this.skinID, false, SkinCustomizePanelEntry.Task, -1);
			ContentUIBase<SkinCustomizePanel>.Current.Hided += End;
			if (ContentUIBase<BlackBar>.Current.IsShow)
			{
				ContentUIBase<BlackBar>.Current.Hide();
			}
		}

		protected override void OnEnd()
		{
		}

		protected override void OnReverse()
		{
		}

		private void End(object sender, EventArgs e)
		{
			End();
			ContentUIBase<SkinCustomizePanel>.Current.Hided -= End;
		}
	}
}
