/*
 * Animates a UI coin that starts just above its parent's top edge and falls under constant gravity
 * with a sideways drift and a spin, then destroys itself once it is below the bottom.
 */
using UnityEngine;
using UnityEngine.UI;

public class CLfruityPayoutCoin : MonoBehaviour
{
    RectTransform rt;

    Vector2 anchor;
    Vector2 velocity;
    float rot;
    float rotSpeed;

	// Use this for initialization
	void Start ()
    {
        rt = GetComponent<RectTransform>();

        // Position is kept in normalized parent space through the anchors, so 0 to 1 spans the
        // whole parent.
        anchor = new Vector2(Random.Range(0.2f, 0.8f), Random.Range(1.05f, 1.15f));
        velocity = Vector2.zero;
        velocity.x = Random.Range(-0.2f, 0.2f);

        rot = Random.Range(-180.0f, 180.0f);
        rotSpeed = Random.Range(-180.0f, 180.0f);

        setPositionAndRotation();
    }
	
	// Update is called once per frame
	void Update ()
    {
        float deltaTime = GameManager.GetInstance().GetUIDeltaTime();

        velocity += new Vector2(0.0f, -2.0f) * deltaTime;
        anchor += velocity * deltaTime;

        rot += rotSpeed * deltaTime;
        
        setPositionAndRotation();

        // Dropping from y 1.1 with no initial vertical speed gives y = 1.1 - t², so the coin is
        // removed after about 1.14 s.
        if (anchor.y < -0.2f)
        {
            Destroy(gameObject);
        }
	}

    void setPositionAndRotation()
    {
        rt.anchorMin = rt.anchorMax = anchor;

        Vector3 euler = rt.eulerAngles;
        euler.z = rot;
        rt.eulerAngles = euler;
    }
}
