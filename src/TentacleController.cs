/*
 * Drives a tentacle through a cycle: it waits hidden below the view, rises at a random x, floats
 * and drifts through a Floater, sinks when a cannonball hits it, then resurfaces after a delay.
 * FixedUpdate counts the Hidden and Hit timers and starts coroutines by name. Each coroutine eases
 * a position or the floater offset and sets the next state once it is close to its target. The
 * State setter runs entry effects for each state. Drifting more than 2 units past either camera
 * edge stops those coroutines and snaps the tentacle back to Hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class TentacleController : MonoBehaviour
{
	public enum TentacleState
	{
		NONE,
		Hidden,
		Rising,
		Normal,
		Hit,
		Hiding,
		DEAD
	}

	public TentacleState _state = TentacleState.NONE;

	public TentacleState State
	{
		get { return _state; }
		// Returns early when the value is unchanged, so entry effects run once per transition;
		// _state is written only after the switch.
		set
		{
			if (_state == value)
				return;

			switch (value)
			{
				// Parks the tentacle below the view, restarts the appearance timer, stops the
				// floater and re-arms facing toward the player for the next rise.
				case TentacleState.Hidden:
					Vector3 position = transform.position;
					position.y = HIDDEN_POSITION_Y;
					transform.position = position;

					timeElapsedSinceLastAppearance = 0f;
					floater.enabled = false;
					floater.autoMoveSpeed = 0f;
					floater.floatOffset = FLOATER_SHOW_TARGET_Y;
					changeDirectionWhenRising = true;
					break;

				case TentacleState.Rising:
					AudioManager.Instance.PlayTentacleAppear();
					floater.autoMoveSpeed = 0f;
					floater.enabled = false;

					// Faces the sprite toward the player; at an equal x the flip is left as it
					// was.
					if (transform.position.x < PlayerController.instance.transform.position.x && changeDirectionWhenRising)
					{
						GetComponent<SpriteRenderer>().flipX = true;
					}
					else if (transform.position.x > PlayerController.instance.transform.position.x && changeDirectionWhenRising)
					{
						GetComponent<SpriteRenderer>().flipX = false;
					}

					break;

				case TentacleState.Normal:
					floater.enabled = true;
					floater.floatOffset = FLOATER_SHOW_TARGET_Y;

					// Sets the drift toward the player only when facing is armed; after a recovery
					// the flag is false, so autoMoveSpeed keeps the drift it had before the hit.
					if (transform.position.x < PlayerController.instance.transform.position.x && changeDirectionWhenRising)
					{
						floater.autoMoveSpeed = Mathf.Abs(speed);
					}
					else if (transform.position.x > PlayerController.instance.transform.position.x && changeDirectionWhenRising)
					{
						floater.autoMoveSpeed = Mathf.Abs(speed) * -1;
					}
					break;

				case TentacleState.Hit:
					timeElapsedSinceHit = 0f;
					break;

				case TentacleState.Hiding:
					break;
			}

			_state = value;
		}
	}

	/// <summary>
	/// RISE_SPEED is the easing rate per second; RISE_PERIOD and RECOVERY_PERIOD are seconds spent
	/// Hidden and Hit.
	/// </summary>
	public float RISE_SPEED;
	public float RISE_PERIOD;
	public float RECOVERY_PERIOD;
	public Rigidbody2D body;
	public Animator animator;
	public Floater floater;
	public SpriteRenderer spriteRenderer;

	private float timeElapsedSinceLastAppearance = 0f;
	private float timeElapsedSinceHit = 0f;
	/// <summary>
	/// Only the magnitude is used, and the sign is chosen per rise.
	/// </summary>
	private float speed;
	
	private float HIDDEN_POSITION_Y = -7.3f;
	private float RISE_TARGET_Y = -2.1f;
	private float FLOATER_HIDE_TARGET_Y = -1.5f;
	private float FLOATER_SHOW_TARGET_Y = 0.3f;
	/// <summary>
	/// Cleared by a recovery so resurfacing keeps the current facing and drift; entering Hidden
	/// sets it again.
	/// </summary>
	private bool changeDirectionWhenRising = true;


	private void Start()
	{
		// Must be read before entering Hidden, because Hidden zeroes autoMoveSpeed.
		speed = floater.autoMoveSpeed;
		State = TentacleState.Hidden;
	}

	private void	FixedUpdate()
	{
		switch (State)
		{
			case TentacleState.Hidden:
				timeElapsedSinceLastAppearance += Time.fixedDeltaTime;
				
				// With a step of 0.02 s and RISE_PERIOD 3, the rise starts after 150 steps;
				// Rise_Coroutine switches to Rising before its first yield, so this fires once.
				if (timeElapsedSinceLastAppearance >= RISE_PERIOD)
					Rise();
				break;

			case TentacleState.Rising:
				break;

			case TentacleState.Normal:
				break;
			
			case TentacleState.Hit:
				timeElapsedSinceHit += Time.fixedDeltaTime;

				if (timeElapsedSinceHit >= RECOVERY_PERIOD)
					Recover();
				break;

			case TentacleState.Hiding:
				break;
		}
		
		// Half the view width is orthographicSize times aspect; with size 5, aspect 16/9 and the
		// camera at x 0, the edges are about ±8.89.
		float cameraLeftSideAbscissa = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
		float cameraRightSideAbscissa = Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect;

		if (transform.position.x < cameraLeftSideAbscissa - 2 || transform.position.x > cameraRightSideAbscissa + 2)
		{
			StopCoroutine("Rise_Coroutine");
			StopCoroutine("Hide_Coroutine");
			StopCoroutine("Recover_Coroutine");
			State = TentacleState.Hidden;
		}
	}

	private void Recover()
	{
		// Stopped by name first, as the step calls this until Normal, so one recovery runs at a time.
		StopCoroutine("Recover_Coroutine");
		StartCoroutine("Recover_Coroutine");
	}

	private IEnumerator Recover_Coroutine()
	{
		// Each step closes a fixed fraction of the gap, so the offset never reaches the target
		// exactly, hence the 0.05 margin; with t = 5 × 0.02 = 0.1, an offset of -1.5 goes to
		// -1.32.
		while (floater.floatOffset < FLOATER_SHOW_TARGET_Y - 0.05f)
		{
			floater.floatOffset = Mathf.Lerp(floater.floatOffset, FLOATER_SHOW_TARGET_Y, RISE_SPEED * Time.fixedDeltaTime);
			yield return new WaitForFixedUpdate();
		}

		changeDirectionWhenRising = false;
		State = TentacleState.Normal;
	}

	private void	OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.gameObject.CompareTag("CannonBall"))
		{
			Debug.Log("TENTACLE CANNONBALL TRIGGER");
			// Hits in Hidden, Hiding or Hit are ignored, so a sinking tentacle cannot be hit
			// again.
			if (State == TentacleState.Normal || State == TentacleState.Rising)
			{
				// A hit while rising ends the rise at once and sinks from Normal, as any other hit.
				StopCoroutine("Rise_Coroutine");
				State = TentacleState.Normal;
				Hide();
				TintHit();
			}
		}
	}

	private void Hide()
	{
		StartCoroutine("Hide_Coroutine");
	}

	private void TintHit()
	{
		StopCoroutine("TintHit_Coroutine");
		StartCoroutine("TintHit_Coroutine");
	}

	IEnumerator TintHit_Coroutine()
	{
		this.spriteRenderer.color = Color.red;
		float duration = 0.3f;
		float elapsedTime = 0;
		while (elapsedTime <= duration)
		{
			// The last step can take the interpolant past 1; Lerp clamps it, and the colour is set
			// to white afterwards anyway.
			elapsedTime += Time.deltaTime;
			float interpolant = elapsedTime / duration;
			spriteRenderer.color = Color.Lerp(Color.red, Color.white, interpolant);
			yield return new WaitForFixedUpdate();
		}

		this.spriteRenderer.color = Color.white;
	}

	private IEnumerator Hide_Coroutine()
	{
		// Hiding has no entry effects; it exists so hits are ignored while sinking.
		State = TentacleState.Hiding;

		while (floater.floatOffset > FLOATER_HIDE_TARGET_Y + 0.05f)
		{
			floater.floatOffset = Mathf.Lerp(floater.floatOffset, FLOATER_HIDE_TARGET_Y, RISE_SPEED * Time.fixedDeltaTime);
			yield return new WaitForFixedUpdate();
		}

		// Entering Hit resets the timer that FixedUpdate counts toward RECOVERY_PERIOD.
		State = TentacleState.Hit;
	}
	
	private void Rise()
	{
		StartCoroutine("Rise_Coroutine");
	}

	private IEnumerator Rise_Coroutine()
	{		
		float cameraLeftSideAbscissa = Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
		// The new x is set before entering Rising, so the facing check in the setter uses the
		// spawn point.
		transform.position = new Vector2(Random.Range(cameraLeftSideAbscissa, -cameraLeftSideAbscissa), HIDDEN_POSITION_Y);
		State = TentacleState.Rising;

		Vector3 riseTarget = transform.position;
		riseTarget.y = RISE_TARGET_Y;
		while (transform.position.y < RISE_TARGET_Y - 0.05f)
		{
			transform.position = Vector2.Lerp(transform.position, riseTarget, RISE_SPEED * Time.fixedDeltaTime);
			yield return new WaitForFixedUpdate();
		}

		State = TentacleState.Normal;
	}
}
