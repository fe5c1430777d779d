/*
 * Builds a number display by chaining one digit prefab per decimal digit, each attached at the
 * previous piece's next locator, then an end piece.
 */
using UnityEngine;

public class Banner : MonoBehaviour
{
	public GameObject prefab_0;
	public GameObject prefab_1;
	public GameObject prefab_2;
	public GameObject prefab_3;
	public GameObject prefab_4;
	public GameObject prefab_5;
	public GameObject prefab_6;
	public GameObject prefab_7;
	public GameObject prefab_8;
	public GameObject prefab_9;
	public GameObject prefab_end;

	public void SetNumber( int number )
	{
		// Each prefab must carry a BannerLocator, since its NextLocator is where the following
		// piece attaches.
		Transform nextLocator = GetComponent<BannerLocator>().NextLocator;

		// Digits come from the decimal string, so 42 instantiates the 4 prefab, then the 2 prefab,
		// then the end piece.
		string numberStr = number.ToString();
		for( int i = 0; i < numberStr.Length; i++ )
		{
			GameObject chosenPrefab = prefab_0;
			switch( numberStr[i] )
			{
			case '0': chosenPrefab = prefab_0; break;
			case '1': chosenPrefab = prefab_1; break;
			case '2': chosenPrefab = prefab_2; break;
			case '3': chosenPrefab = prefab_3; break;
			case '4': chosenPrefab = prefab_4; break;
			case '5': chosenPrefab = prefab_5; break;
			case '6': chosenPrefab = prefab_6; break;
			case '7': chosenPrefab = prefab_7; break;
			case '8': chosenPrefab = prefab_8; break;
			case '9': chosenPrefab = prefab_9; break;
			}

			GameObject go = (GameObject)Instantiate( chosenPrefab );
			// Passing false keeps the prefab's local placement, so it sits relative to the
			// locator.
			go.transform.SetParent( nextLocator, false );

			nextLocator = go.GetComponent<BannerLocator>().NextLocator;
		}

		GameObject go2 = (GameObject)Instantiate( prefab_end );
		go2.transform.SetParent( nextLocator, false );
	}
}
