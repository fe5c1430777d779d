/*
 * Drives a modal dialog with one or two buttons whose callbacks receive the dialog's GameObject. A
 * Setup method must be called first to fill in the texts and callbacks; pressing a button runs its
 * callback, if set, and then destroys the dialog. The slow one-button variant reveals the body
 * text character by character in Update, using the game manager's UI delta time, and shows its
 * button only after the text is complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class CLdialog : MonoBehaviour
{
    public Image backgroundImage;
    public Text bodyText;

    public Button button1;
    public Text button1Text;
    public ButtonActionWithSender button1Action;

    public Button button2;
    public Text button2Text;
    public ButtonActionWithSender button2Action;


    /// <summary>
    /// Typewriter state: slowCount is the number of characters shown and slowLength the full
    /// length, while slowAge counts UI seconds, first for the reveal and then, after a reset to
    /// zero, for the wait once the text is complete.
    /// </summary>
    bool slow;
    int slowCount;
    float slowAge;
    string slowBodyText = string.Empty;
    int slowLength;

    public delegate void ButtonAction();
    public delegate void ButtonActionWithSender(GameObject dialog);


    public void Setup_1button(string _bodyText, string _buttonText, ButtonActionWithSender buttonAction, bool hideBackground)
    {
        bodyText.text = _bodyText;
        button1Text.text = _buttonText;
        button1Action = buttonAction;
        if (hideBackground)
        {
            backgroundImage.color = new Color(0,0,0,0);
        }
    }

    /// <summary>
    /// With empty body text slowLength is 0, so Update skips the reveal and the button appears 0.5
    /// s after setup.
    /// </summary>
    public void Setup_1button_slow(string _bodyText, string _buttonText, ButtonActionWithSender buttonAction, bool hideBackground)
    {
        bodyText.text = string.Empty;
        button1.gameObject.SetActive(false);
        button1Text.text = _buttonText;
        button1Action = buttonAction;
        if (hideBackground)
        {
            backgroundImage.color = new Color(0, 0, 0, 0);
        }

        slow = true;
        slowBodyText = _bodyText;
        slowLength = slowBodyText.Length;
    }

    public void Setup_2buttons(string _bodyText, string _button1Text, ButtonActionWithSender _button1Action, string _button2Text, ButtonActionWithSender _button2Action)
    {
        bodyText.text = _bodyText;

        button1Text.text = _button1Text;
        button2Text.text = _button2Text;
        button1Action = _button1Action;
        button2Action = _button2Action;
    }

    /// <summary>
    /// For slow dialogs this is true only once every character is shown and at least 1 s has passed
    /// since the reveal finished; other dialogs can always be dismissed.
    /// </summary>
    public bool CanDismiss()
    {
        if (!slow)
        {
            return true;
        }
        
        if (slowCount >= slowLength && slowAge >= 1.0f)
        {
            return true;
        }

        return false;
    }

    void Update()
    {    
        if (slow)
        {
            if (slowCount < slowLength)
            {
                slowAge += GameManager.GetInstance().GetUIDeltaTime();
                // One character per 0.05 s, capped at the text length: a slowAge of 0.23 gives
                // floor(4.6) = 4 characters.
                int newValue = Mathf.Min(slowLength, Mathf.FloorToInt(slowAge / 0.05f));

                if (slowCount < newValue)
                {
                    slowCount = newValue;

                    // The hidden remainder is wrapped in a fully transparent rich-text color tag,
                    // so it keeps its place in the layout and the visible lines do not reflow.
                    bodyText.text = slowBodyText.Substring(0, slowCount) + "<color=#00000000>" + slowBodyText.Substring(slowCount, slowLength - slowCount) + "</color>";
                    if (slowCount >= slowLength)
                    {
                        // Resetting here makes the 0.5 s button delay and the 1 s dismiss delay
                        // count from the end of the reveal.
                        slowAge = 0;
                    }
                }                
            }
            else
            {
                float prevAge = slowAge;
                slowAge += GameManager.GetInstance().GetUIDeltaTime();

                // This crossing test shows the button exactly once, on the frame where slowAge
                // first reaches 0.5 s.
                if (prevAge < 0.5f && slowAge >= 0.5f)
                {
                    button1.gameObject.SetActive(true);
                }
            }
        }
    }

    public void OnButton1Pressed()
    {
        if (button1Action != null)
        {
            button1Action(gameObject);
        }
        // Unity defers Destroy to the end of the frame, so the callback can still use the dialog
        // object.
        Destroy(gameObject);
    }

    public void OnButton2Pressed()
    {
        if (button2Action != null)
        {
            button2Action(gameObject);
        }
        Destroy(gameObject);
    }
}
