/*
 * Builds and runs the character album: a row of 3D character models that the player drags sideways
 * with an orthographic camera. Show rebuilds the row, placing new characters first, and records in
 * displayOrder which character sits in each slot. The camera's x minus albumMinX gives the slot
 * index. The touch handlers drag the camera and, on release, set a target slot. _Update eases the
 * camera toward that target and, when it rests near a slot, shows that character's name and counts
 * and marks new characters as seen. Closing saves and moves Game to GameOver_End.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class GameUI_Album : MonoBehaviour
{
    public GameObject  albumUI;
	public GameObject  albumCamera;
	public GameObject  albumContents;
	public Text        albumSubtitleText;
	public Text        albumCharacterNameText;
	public Text        albumCharacterDetailsText;
	public Text        albumCharacterNewText;

	public Material    albumHiddenCharacterMaterial;
	public AudioClip   nameAppearSound;

	public int[]       characterDisplayOrder;
	
	private CharacterTypes characterTypes;
	private float albumMinX;
	private float albumMaxX;

	private bool playerIsMovingAlbum;
	private Vector2 lastAlbumTouchPos;
	private float lastAlbumTouchTime;
	private float albumCameraTargetX;
	private float albumCameraVelocityX;
	private float lastAlbumPosX;
	private int[] displayOrder;
	private int numNewCharacters;

	public void _Start() {
		characterTypes = GameManager.GetInstance ().characterTypes;
		albumMinX = 1000;
		// There is one world unit per character. With 12 types, the camera range is 1000 to 1011.
		albumMaxX = albumMinX + (characterTypes.GetNumCharacterTypes() - 1);
		Hide();
	}
    
	public void Show()
	{
		int numExistingCharacters = albumContents.transform.childCount;
		// The previous models are destroyed from the last child back before the row is rebuilt.
		for (int characterIndex = numExistingCharacters - 1; characterIndex >= 0; characterIndex --) {
			Destroy(albumContents.transform.GetChild(characterIndex).gameObject);
		}

		int numCharacterTypes = characterTypes.GetNumCharacterTypes ();
		
		// From here on, this counts characters that have been dropped off at least once, which is
		// the "have" figure in the subtitle.
		numExistingCharacters = 0;
		
		if (displayOrder == null) {
			// The array is allocated once, sized by the type count at the first Show, and reused
			// after that.
			displayOrder = new int[numCharacterTypes];
		}

		// Put new characters in first
        int displayOrdinal = 0;

        for (int i = 0; i < numCharacterTypes; i++)
        {
            int characterIndex = characterDisplayOrder[i];
            int timesPickedUp = CLsaveData.GetInstance().GetPassengerTimesPickedUp(characterIndex);
            int timesDroppedOff = CLsaveData.GetInstance().GetPassengerTimesDroppedOff(characterIndex);
            
            bool characterIsNew = false;
            // A character is new if it has been dropped off at least once but not yet seen in the
            // album. New characters take the first slots, starting at 0.
            if (timesDroppedOff > 0 && !CLsaveData.GetInstance().HaveSeenCharacterInAlbum(characterIndex))
            {
                characterIsNew = true;
            }
            
            if (characterIsNew)
            {
                GameObject pref = characterTypes.GetCharacterPrefab(characterIndex);
                Vector3 pos = new Vector3(displayOrdinal, -0.5f, 0);
				Vector3 rot = new Vector3(0, -45.0f, 0);
				int layerUI = LayerMask.NameToLayer("3D UI");
				GameObject characterObject = Instantiate(pref, pos, Quaternion.Euler(rot)) as GameObject;
				characterObject.transform.SetParent( albumContents.transform, false);
				characterObject.layer = layerUI;
				// Only the root and its direct children are moved to the "3D UI" layer; deeper
				// descendants keep their own layer.
				for (int j=0; j<characterObject.transform.childCount; j++)
				{
					characterObject.transform.GetChild(j).gameObject.layer = layerUI;
				}

				RotateAndBounce rotateAndBounce = characterObject.AddComponent<RotateAndBounce>();
				rotateAndBounce.bounceAmount = 0;

				numExistingCharacters ++;
				displayOrder[displayOrdinal++] = characterIndex;
            }
        }
		// Slots below this number hold new characters; _Update uses it to decide whether to show
		// the "new" text.
		numNewCharacters = displayOrdinal;

        // Now display old characters
        for (int i = 0; i < numCharacterTypes; i++)
        {
			int characterIndex = characterDisplayOrder[i];

            int timesPickedUp = CLsaveData.GetInstance().GetPassengerTimesPickedUp(characterIndex);
            int timesDroppedOff = CLsaveData.GetInstance().GetPassengerTimesDroppedOff(characterIndex);

            bool characterIsNew = false;
            if (timesDroppedOff > 0 && !CLsaveData.GetInstance().HaveSeenCharacterInAlbum(characterIndex))
            {
                characterIsNew = true;
            }
            
            if (!characterIsNew) {
				GameObject pref = characterTypes.GetCharacterPrefab(characterIndex);
				Vector3 pos = new Vector3(displayOrdinal, -0.5f, 0);
				Vector3 rot = new Vector3(0, -45.0f, 0);
				int layerUI = LayerMask.NameToLayer("3D UI");
				GameObject characterObject = Instantiate(pref, pos, Quaternion.Euler(rot)) as GameObject;
				characterObject.transform.SetParent(albumContents.transform, false);
				characterObject.layer = layerUI;
				for (int j=0; j<characterObject.transform.childCount; j++)
				{
					characterObject.transform.GetChild(j).gameObject.layer = layerUI;
				}
				
				// A character never dropped off gets the hidden material on its root MeshRenderer,
				// does not spin and is not counted.
				if (timesDroppedOff <= 0) {
					MeshRenderer meshRenderer = characterObject.GetComponent<MeshRenderer>();
					if (meshRenderer != null) {
						meshRenderer.material = albumHiddenCharacterMaterial;
					}
				}
				else {
					RotateAndBounce rotateAndBounce = characterObject.AddComponent<RotateAndBounce>();
					rotateAndBounce.bounceAmount = 0;
					numExistingCharacters ++;
				}
				
				displayOrder[displayOrdinal++] = characterIndex;
			}
		}
		
		albumUI.SetActive(true);
		albumCamera.SetActive(true);
		albumContents.SetActive(true);
		
		// The format string receives the counted characters and the total, for example 5 and 12.
		albumSubtitleText.text = string.Format(LanguageManager.Instance.GetTextValue("Album.SubtitleFormat"), numExistingCharacters, numCharacterTypes);
		
		playerIsMovingAlbum = false;
		Vector3 cameraPos = albumCamera.transform.position;
		cameraPos.x = albumMinX;
		albumCamera.transform.position = cameraPos;
		albumCameraTargetX = albumMinX;
		albumCameraVelocityX = 0.0f;
		// Putting the last position one unit behind the camera gives the first _Update a slot
		// index of -1 to compare against. So the first frame fills in the name text without
		// playing the sound.
		lastAlbumPosX = albumCamera.transform.position.x - 1.0f;
	}
    
    public void Hide()
    {
		albumUI.SetActive(false);
		albumCamera.SetActive(false);
		albumContents.SetActive(false);
    }

	public void _Update()
	{
		Vector3 cameraPos = albumCamera.transform.position;
		
		if (!playerIsMovingAlbum) {
			// The easing runs only while not dragging. Its velocity field is shared with the touch
			// handlers, so the speed of a flick carries into the easing.
			cameraPos.x = Mathf.SmoothDamp(cameraPos.x, albumCameraTargetX, ref albumCameraVelocityX, 0.2f);
			albumCamera.transform.position = cameraPos;
		}
		
		// A position within 0.2 of a whole number counts as resting on a slot. Between slots, all
		// texts are cleared.
		bool isRounded = Mathf.Abs(cameraPos.x - Mathf.Round(cameraPos.x)) < 0.2f;
		if (isRounded) {
			int numCharacters = characterTypes.GetNumCharacterTypes();
			
			int index = Mathf.RoundToInt(cameraPos.x - albumMinX);
			int characterIndex = (index >= 0 && index < numCharacters) ? displayOrder[index] : -1;
			
			int lastIndex = Mathf.RoundToInt(lastAlbumPosX - albumMinX);
			int lastCharacterIndex = (lastIndex >= 0 && lastIndex < numCharacters) ? displayOrder[lastIndex] : -1;
			
			bool lastIsRounded = Mathf.Abs(lastAlbumPosX - Mathf.Round(lastAlbumPosX)) < 0.2f;
			
			// Text updates on arriving at a slot from between slots, or on moving to a different
			// slot. The sound plays unless the previous position rounds to outside the row.
			if (!lastIsRounded || lastCharacterIndex != characterIndex) {
				if (lastCharacterIndex >= 0) {
					Game.GetInstance().uiAudioSource.PlayOneShot(nameAppearSound);
				}
				
				if (characterIndex >= 0) {
					int timesPickedUp = CLsaveData.GetInstance().GetPassengerTimesPickedUp(characterIndex);
					int timesDroppedOff = CLsaveData.GetInstance().GetPassengerTimesDroppedOff(characterIndex);
					// "New" comes from the slot position, not from save data. A character marked
					// seen below therefore keeps the "new" label until the next Show.
					bool isNew = index < numNewCharacters;
					
					albumCharacterNameText.text = characterTypes.GetCharacterName (characterIndex);
					albumCharacterNewText.gameObject.SetActive(isNew);
					if (isNew) {
						CLsaveData.GetInstance().SetSeenCharacterInAlbum(characterIndex);
					}

					// A character picked up but never dropped off shows its pick-up count; every
					// other case shows the drop-off count, which can be 0.
					if (timesDroppedOff <= 0 && timesPickedUp > 0) {
						albumCharacterDetailsText.text = string.Format(LanguageManager.Instance.GetTextValue("Album.PickedUpTimesText"), CLutil.FormatInteger(timesPickedUp));
					} else {
						albumCharacterDetailsText.text = string.Format(LanguageManager.Instance.GetTextValue("Album.DroppedOffTimesText"), CLutil.FormatInteger(timesDroppedOff));
					}
				}
			}
		} else {
			albumCharacterNameText.text = string.Empty;
			albumCharacterDetailsText.text = string.Empty;
			albumCharacterNewText.gameObject.SetActive(false);
		}

		// This is read after any easing move, so the next frame compares against this frame's
		// final position.
		lastAlbumPosX = albumCamera.transform.position.x;
	}
	
	public void HandleTouchBegan(Vector2 touchPos)
	{
		lastAlbumTouchPos = touchPos;
		// Real time is used so that drag speed does not depend on Time.timeScale.
		lastAlbumTouchTime = Time.realtimeSinceStartup;
		playerIsMovingAlbum = true;
	}
	
	public void HandleTouchMoved(Vector2 touchPos)
	{
		if (playerIsMovingAlbum)
		{
			Vector2 deltaPos = touchPos - lastAlbumTouchPos;
			float deltaTime = Time.realtimeSinceStartup - lastAlbumTouchTime;
			
			lastAlbumTouchPos = touchPos;
			lastAlbumTouchTime = Time.realtimeSinceStartup;
			
			Camera camera = albumCamera.GetComponent<Camera>();
			// This is the view width in world units. With orthographicSize 2 and aspect 1.5 it is
			// 6, so dragging half the screen width moves the camera 3 characters.
			float worldWidth = camera.orthographicSize * 2.0f * camera.aspect;
			float deltaWorldX = worldWidth * (deltaPos.x / Screen.width);

			if (Mathf.Abs(deltaWorldX) > 0.0f) {
				// The velocity is opposite to the finger's motion, measured in world units per
				// second of real time.
				albumCameraVelocityX = -deltaWorldX / deltaTime;
			} else {
				albumCameraVelocityX = 0.0f;
			}
			
			Vector3 cameraPos = albumCamera.transform.position;
			// The camera is kept within the album's slot range while dragging.
			cameraPos.x = Mathf.Clamp(cameraPos.x - deltaWorldX, albumMinX, albumMaxX);
			albumCamera.transform.position = cameraPos;
		}
	}
	
	public void HandleTouchEnded(Vector2 touchPos)
	{
		if (playerIsMovingAlbum) {
			playerIsMovingAlbum = false;
			Vector3 cameraPos = albumCamera.transform.position;
			// The camera is projected 0.25 s ahead and rounded to a slot. For example, at 1003.2
			// with velocity 4, the projection is 1004.2, so the target is 1004.
			albumCameraTargetX = Mathf.Clamp(Mathf.Round(cameraPos.x + albumCameraVelocityX * 0.25f), albumMinX, albumMaxX);
			if (cameraPos.x == albumCameraTargetX) {
				// If the camera already sits on the target, the leftover drag velocity is cleared
				// before easing resumes.
				albumCameraVelocityX = 0.0f;
			}
		}
        else {
            Debug.Log("Ignoring (1)");
        }
	}
	
	public void HandleTouchCanceled(Vector2 touchPos)
	{
		// A cancelled touch ends the drag in the same way, so the camera still snaps to a slot.
		HandleTouchEnded(touchPos);
	}
    
    public void HandleBackButton() {
		// Back presses are ignored until the state is more than 0.5 s old.
		if (Game.GetInstance().gameStateAge > 0.5f) {
			OnAlbumCloseButtonPressed();
		}
	}

    public void OnAlbumCloseButtonPressed() 
    {
		Game.GetInstance ().PlayDefaultButtonSound ();

		// Saving here keeps the seen flags that _Update set while browsing.
		CLsaveData.GetInstance ().Save ();

		Game.GetInstance().SetGameState(Game.e_gameState.GameOver_End);
    }
	
}
