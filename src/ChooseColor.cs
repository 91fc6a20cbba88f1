using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stores a material list and holds no logic.
/// </summary>
public class ChooseColor : MonoBehaviour {
    public Material[] mats;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
