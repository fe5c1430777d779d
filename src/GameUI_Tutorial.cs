/*
 * Shows the tutorial overlay as soon as _Start runs and passes tutorial steps to the animator's
 * integer "State" parameter.
 */
using UnityEngine;

public class GameUI_Tutorial : MonoBehaviour
{
    public GameObject tutorialUI;
    public Animator animator;
	
	//================================================================================

	public void _Start()
	{
        Show();
	}
    
    //================================================================================

	public void Show()
	{
		tutorialUI.SetActive(true);
	}

	public void Hide()
	{
		tutorialUI.SetActive(false);
	}
    
    //================================================================================
    
    public void SetAnimState(int state)
    {
        // The parameter is written only when it differs from the current value, so repeated calls
        // with the same step leave the animator alone.
        int animState = animator.GetInteger("State");
        if (animState != state)
        {
            animator.SetInteger("State", state);
        }
    }
}
