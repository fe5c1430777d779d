/*
 * Registers the door with the game manager's CLtriggerableList while it is enabled and removes it
 * when disabled. Open starts the door's animation and sound, and Opened makes the ground at the
 * door's position walkable.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLdoors : MonoBehaviour
{
    void OnEnable()
    {
        GameManager gameManager = GameManager.GetInstance();
        // The null check skips registration when no game manager instance exists.
        if (gameManager != null)
        {
            gameManager.GetComponent<CLtriggerableList>().Add(gameObject, CLtriggerableList.e_type.Doors);
        }    
    }

    void OnDisable()
    {
        GameManager gameManager = GameManager.GetInstance();
        if (gameManager != null)
        {
            gameManager.GetComponent<CLtriggerableList>().Remove(gameObject);
        }
    }

    public void Open()
    {        
        GetComponent<Animator>().SetBool("open", true);
        GetComponent<AudioSource>().Play();
    }

    private void Opened()
    {
        GetComponentInParent<Ground>().MakeGroundWalkableAt(transform.position.x, transform.position.z);
    }
}
