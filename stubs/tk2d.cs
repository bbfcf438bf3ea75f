// Stand-in for the 2D Toolkit (tk2d) sprites, text meshes and UI items. Nothing is drawn: each holds
// what it would show, and the host presses a UI item.
using System;
using UnityEngine;

public class tk2dSpriteDefinition {
	public string name;
}

public class tk2dSprite : Component {
	public Color color = Color.white;
	tk2dSpriteDefinition current = new tk2dSpriteDefinition { name = "sprite" };

	public tk2dSpriteDefinition CurrentSprite { get { return current; } }

	public void SetSprite(string name) { current = new tk2dSpriteDefinition { name = name }; }
}

public class tk2dTextMesh : Component {
	public string text = string.Empty;
	public Color color = Color.white;
}

public class tk2dUITextInput : Component {
	public string Text = string.Empty;
}

public class tk2dUIItem : Component {
	public event Action OnDown;
	public event Action OnUp;

	/// <summary>The host's press: touch down on the item, then up.</summary>
	public void Press() {
		if (OnDown != null) OnDown();
		if (OnUp != null) OnUp();
	}
}
