using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// One purchasable upgrade: its model, the PlayerPrefs key that marks it owned, and its price in
/// coins.
/// </summary>
[System.Serializable]
public class HangarThing
{
    public GameObject model;
    public string playerprefString;
    public int price;
}
/// <summary>
/// Hangar entry for one tank. Hangar reads elements 0 to 2 of turrets and guns as upgrade levels 1
/// to 3.
/// </summary>
public class HangarTank : MonoBehaviour {

    public int price;

    public List<HangarThing> turrets;
    public List<HangarThing> guns;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
