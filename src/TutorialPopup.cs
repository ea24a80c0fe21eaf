/*
 * Shows a tutorial card for a rat type and animates its background scale through two curves as
 * spawnTime moves between 0 (hidden) and 1 (fully shown). askToSpawn shows a card at once when the
 * popup is hidden, or queues it and shrinks the current card first. A mouse release anywhere hides
 * the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
	public Image screenImage;

	public Text screenText;
	
	public Transform bg;

	public Sprite[] tutImages;
	
	public AnimationCurve spawnCurveX;

	public AnimationCurve spawnCurveY;

	public float spawnSpeed;

	private float spawnTime;

	private bool shrinking;

	public string[] tutText = new string[]{"What he lacks in abilities he makes up for in attitude!", "Will destroy the first obstacle he comes to contact with", "Can survive a single hit from any sharp obstacle", "Blows up on impact and destroys objects within its radius", "Glides forward as long as his space suit is intact"};

	/// <summary>
	/// -1 means nothing is waiting.
	/// </summary>
	private int typeWaiting = -1;

	private Vector3 posWaiting;

	public Vector3 spawnPos;

	// Use this for initialization
	void Start ()
	{
		spawnTime = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButtonUp(0))
		{
			hideTut();
		}
		
		// The animation runs only strictly between 0 and 1, which is why hideTut and askToSpawn
		// nudge a value of exactly 1 down by one frame.
		if (spawnTime > 0 && spawnTime < 1)
		{
			if (shrinking)
			{
				spawnTime -= Time.unscaledDeltaTime * spawnSpeed;

				if (spawnTime < 0)
				{
					spawnTime = 0;

					// spawn after hid if wait spawn called already:
					if (typeWaiting != -1)
					{
						// A queued request is shown as soon as the old card has fully shrunk.
						spawnTut(typeWaiting, posWaiting);

						typeWaiting = -1;
					}
				}
			}
			else
			{
				spawnTime += Time.unscaledDeltaTime * spawnSpeed;

				if (spawnTime > 1)
				{
					spawnTime = 1;
				}
			}
			
			bg.localScale = Vector3.right * spawnCurveX.Evaluate(spawnTime) + Vector3.up * spawnCurveY.Evaluate(spawnTime) + Vector3.forward;
		}
	}

	public void askToSpawn(int type, Vector3 pos)
	{
		if (spawnTime == 0)
		{
			spawnTut(type, pos);
		}
		else
		{
			typeWaiting = type;

			posWaiting = pos;

			shrinking = true;

			if (spawnTime == 1)
			{
				spawnTime -= Time.unscaledDeltaTime;
			}
		}
	}

	private void spawnTut(int type, Vector3 pos)
	{
		// type indexes both tutText and tutImages, so it must be valid for both arrays.
		screenText.text = tutText[type];

		screenImage.sprite = tutImages[type];

		spawnPos = pos;

		Vector3 tempPos = bg.transform.position;

		tempPos.x = pos.x;

		bg.transform.position = tempPos;
		
		// Starting at 0.5 makes the card grow from the curves' midpoint rather than from zero.
		spawnTime = 0.5f;

		shrinking = false;
	}

	public void hideTut()
	{
		 shrinking = true;
		 
		 if (spawnTime == 1)
		 {
		 	spawnTime -= Time.unscaledDeltaTime;
		 }
	}
}
