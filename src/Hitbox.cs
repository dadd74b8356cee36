/*
 * Graphic that clears its geometry in all three mesh-building overrides, the older list and Mesh
 * callbacks and the VertexHelper one.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 空Image 仅起到 增加点透区域的作用
/// </summary>
public class Hitbox : Graphic {

	protected override void OnFillVBO(List<UIVertex> vbo){
		vbo.Clear();
	}

	protected override void OnPopulateMesh(Mesh m) {
		m.Clear(false);
	}

	protected override void OnPopulateMesh(VertexHelper vh){
		vh.Clear();
	}
}
