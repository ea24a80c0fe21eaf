/*
 * Moves one rat in a RatFiesta scene. While rf.bombPos is zero the rat falls at Speed, sways
 * around its start x and spins. Once a bomb position is set, the rat is flung away from that point
 * with a growing downward pull until it is 3000 units away. All motion uses unscaled time, and
 * this class does not move a rat whose isControlled is set.
 */
using UnityEngine;

public class RatFiestaRatMovement : MonoBehaviour
{
	public RatFiesta rf;

	public int type;

	public string trashName;

	public bool isTrash;
	
	public bool isControlled;
	
	public AnimationCurve wiggleCurve;
	
	private float wiggleTime;
	
	private float wiggleSpeed;
	
	private float startX;
	
	private int speed;
	
	public Vector3 startSize;

	private float rotSpeed;

	private Vector3 expDir;

	private float expForce;
	
	private float downForce;
	
	private bool outOfBounds;

	// Use this for initialization
	void Start ()
	{
		rotSpeed = Random.Range(-160f, 160f);
		
		startX = transform.localPosition.x;
		
		wiggleSpeed = Random.Range(0.2f, 0.4f);

		startSize = transform.localScale;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!isControlled)
		{
			wiggleTime += Time.unscaledDeltaTime * wiggleSpeed;

			if (rf.bombPos == Vector3.zero)
			{
				Vector3 tempTransform = transform.localPosition;

				// Speed is in units per frame at 60 fps, so a Speed of 2 falls 120 units per
				// second.
				tempTransform += Vector3.down * speed * 60 * Time.unscaledDeltaTime;

				tempTransform.x = startX + wiggleCurve.Evaluate(wiggleTime) * 42;

				transform.localPosition = tempTransform;

				transform.localEulerAngles += Vector3.forward * Time.unscaledDeltaTime * rotSpeed;
			}
			else
			{
				if (!outOfBounds)
				{
					// Direction and force are set once. Force grows with distance, so a rat 100
					// units away gets 1.9 and moves 228 units per second outward.
					if (expForce == 0)
					{
						expDir = (transform.position - rf.bombPos).normalized;

						expForce = (transform.position - rf.bombPos).magnitude * 0.019f;
					}

					// downForce builds by 7 per second, so the downward speed grows by 840 units
					// per second each second.
					downForce += Time.unscaledDeltaTime * 7;
				
					transform.position += (expDir * expForce * 120  + Vector3.down * downForce * 120) * Time.unscaledDeltaTime;
					
					transform.localEulerAngles += Vector3.forward * Time.unscaledDeltaTime * rotSpeed;
					
					// Stop moving far-far away rats
					if (Vector3.Distance(transform.position, rf.bombPos) > 3000)
					{
						outOfBounds = true;
					}
				}
			}
		}
	}

	public int Speed
	{
		get
		{
			return this.speed;
		}
		set
		{
			speed = value;
		}
	}
}
