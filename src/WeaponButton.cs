using UnityEngine;

/// <summary>
/// One gun's button on layer 5; GameController switches guns when a press lands on its collider.
/// </summary>
public class WeaponButton : MonoBehaviour {
	public GunType type;
	
	public void Activate(){
		GetComponent<tk2dSprite>().color = Color.white;
	}
	
	public void Deactivate(){
		GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.6f);
	}
}
