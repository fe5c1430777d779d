/*
 * Drives one slot-machine reel. Initialise builds a symbol strip with each symbol repeated by its
 * occurrence count, shuffles it and lays out the UI images. Update advances a fractional offset,
 * measured in symbols, through a state machine: Starting accelerates, Spinning coasts, and
 * WantToStop waits until the reel is near a symbol boundary with the target symbol coming next.
 * Stopping then eases elastically onto that symbol. Callers set the target symbol, trigger states
 * through StartState and read GetResult once stopped.
 */
using UnityEngine;
using System.Linq;

public class FruityReel : MonoBehaviour
{
	public enum State
	{
		Stopped,
		Starting,
		Spinning,
		WantToStop,
		Stopping
	}
	
	/// <summary>
	/// Speeds are in symbols per second, so reaching 32 at 64 per second takes 0.5 seconds.
	/// </summary>
	public const float reelMaxSpeed = 32f;
	public const float reelAcceleration = 64f;
	public const float reelSpinDeceleration = 3.2000065e-05f;
	public const float reelStopDeceleration = reelAcceleration;
	public const float reelStopTime = 1f;


	public const float symbolSize = 104f;
	public const float symbolSpacing = 124f;

	public RectTransform content;
	
	public AudioClip stopSound;

	private State state;
	private float stateAge;
	
	private float speed;
	private float offset;

	private float stop_startOffset;
	private float stop_targetOffset;
	
	private int[] symbols;
	private int targetSymbol;

	public bool IsSpinning()
	{
		return state == State.Spinning;
	}

	public bool IsStoppingOrStopped()
	{
		return state == State.Stopping || state == State.Stopped;
	}

	public bool IsStopped()
	{
		return state == State.Stopped;
	}


	public void SetTargetSymbol(int s)
	{
		targetSymbol = s;
	}

	public void Initialise(GameUI_Fruity.ReelSymbol[] reel_symbols)
	{
		int totalOccurances = 0;
		for (int i=0; i<reel_symbols.Length; i++)
		{
			totalOccurances += reel_symbols[i].occurances;
		}

		// Build and shuffle list
		int[] shuffledSymbols = new int[totalOccurances];
		int n=0;
		for (int i=0; i<reel_symbols.Length; i++)
		{
			for (int j=0; j<reel_symbols[i].occurances; j++)
			{
				shuffledSymbols[n] = i;
				n+=1;
			}
		}
		
		// Ordering by a fresh random key per element shuffles the strip.
		symbols = shuffledSymbols.OrderBy(x => Random.value).ToArray();
		targetSymbol = 0;
		content.sizeDelta = new Vector2(0, -symbolSpacing * (symbols.Length + 3));
		
		// Three extra copies of the first symbols follow the strip, so the view stays filled when
		// the offset wraps past the end.
		for (int i=0; i<symbols.Length+3; ++i)
		{
			GameObject symbol = GameObject.Instantiate(reel_symbols[symbols[i%symbols.Length]].prefab) as GameObject;
			RectTransform t = symbol.GetComponent<RectTransform>();
			t.anchoredPosition = new Vector2(0, -symbolSpacing * i);
			t.SetParent(content, false);
		}

		state = State.Stopped;
		stateAge = 0;
		speed = 0f;
		// The integer overload gives a start offset from 0 to 18; Update wraps it into the strip
		// length.
		offset = Random.Range(0, 19);		
	}

	public State GetState()
	{
		return state;
	}

	public void StartState(State newState)
	{
		state = newState;
		if (newState == State.WantToStop)
		{
			// A negative age delays the stop check by 0.1 to 0.4 seconds.
			stateAge = Random.Range(-0.4f, -0.1f);
		}
		else
		{
			stateAge = 0;
		}		
	}

	public int GetResult()
	{
		// 0 is also a valid symbol index, so callers should check IsStopped first.
		if (state != State.Stopped)
		{
			return 0;
		}
		
		int index = ((int)(offset) + symbols.Length)% symbols.Length;
		
		return symbols[index];
	}
	
	public void Update()
	{
		float dt = GameManager.GetInstance().GetUIDeltaTime();

		stateAge += dt;

		switch (state)
		{
		case State.Stopped:
			break;
		case State.Starting:
			speed += reelAcceleration * dt;
			if (speed >= reelMaxSpeed)
			{
				speed = reelMaxSpeed;
				StartState(State.Spinning);
			}
			break;
		case State.Spinning:
			speed -= reelSpinDeceleration * dt;
			break;
		case State.WantToStop:
			// This is the distance to the nearest whole offset; stopping begins only within 0.2 of
			// a symbol boundary.
			float distanceToBoundary = Mathf.Abs(offset - Mathf.Floor(offset+0.5f));
			if (stateAge >= 0 && distanceToBoundary < 0.2f)
			{
				stop_startOffset = offset;
				// The stop target is one symbol past the nearest boundary, so the reel keeps
				// moving forward while it eases in.
				stop_targetOffset = Mathf.Floor(offset+0.5f) + 1;

				int index = ((int)(stop_targetOffset) + symbols.Length)% symbols.Length;
				int s = symbols[index];
				if (s == targetSymbol)
				{
					Game.GetInstance().uiAudioSource.PlayOneShot(stopSound);		
					StartState(State.Stopping);	
				}
			}
			break;
		case State.Stopping:
			offset = CLutil.MapRange_clamp_easeOutElastic(stateAge, 0f, reelStopTime, stop_startOffset, stop_targetOffset, 0.3f);
			if (stateAge >= reelStopTime)
			{
				speed = 0f;
				StartState(State.Stopped);
			}
			break;
		}

		// While stopping, the easing sets the offset directly, so speed is not applied.
		if(state != State.Stopping)
			offset += speed*dt;

		if (offset >= symbols.Length)
		{
			offset -= symbols.Length;
		}

		if (offset < 0)
		{
			offset += symbols.Length;
		}
		
		// Shifted back one symbol so the symbol at the current offset shows one spacing below the
		// content origin, with the previous symbol above it.
		float o = offset - 1f;
		if (o < 0)
		{
			o += symbols.Length;
		}
		
		content.anchoredPosition = new Vector2(0, o * symbolSpacing);
	}
}
