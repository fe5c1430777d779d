/*
 * Fills a payout row with three copies of one prefab, one in each container, plus two text labels,
 * the first of which is prefixed with an equals sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class CLfruityPayoutDescription : MonoBehaviour {

    public GameObject spriteContainer1;
    public GameObject spriteContainer2;
    public GameObject spriteContainer3;
    public Text text1;
    public Text text2;

    public void Setup(GameObject prefab, string _text1, string _text2)
    {
        //Sprite 1
        GameObject go = Instantiate(prefab);

        RectTransform rt = go.GetComponent<RectTransform>();
        // Passing false keeps the prefab's local RectTransform values instead of its world
        // position; the prefab must carry a RectTransform.
        rt.SetParent(spriteContainer1.transform, false);

        //Sprite 2
        go = Instantiate(prefab);

        rt = go.GetComponent<RectTransform>();
        rt.SetParent(spriteContainer2.transform, false);

        //Sprite 3
        go = Instantiate(prefab);

        rt = go.GetComponent<RectTransform>();
        rt.SetParent(spriteContainer3.transform, false);

        //Set text
        text1.text = "= " + _text1;
        text2.text = _text2;
    }
}
