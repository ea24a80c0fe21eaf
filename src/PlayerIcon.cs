/*
 * Places a player's sticker on the level path and animates it. fastStart reads the last position
 * saved under the player's uid. It either snaps the icon there or sets up a jump from the saved
 * level to the new one, and it caches the components Update uses, so it has to run first. Update
 * moves the jump along the ground with a bounce curve and plays a sound at each low point. It also
 * drops raised icons to the ground and spreads icons that share a level beside the first one.
 */
using UnityEngine;

public class PlayerIcon : MonoBehaviour
{
    public AnimationCurve bounceCurve;
    public MetaControl mc;
    public string playerName;
    public TextMesh text;
    Transform levelParent;
    public Vector3 startPos;
    public Vector3 endPos;
    public int position;
    public int oldPosition;
    public int localIndex;
    public int localTotals;
    public float jumpTime;
    public string uid;
    float jumpSpeed = 3.4f; //3.4
    float ground = -3.94f;
    float localDist = 0.35f;
    SpriteRenderer iconImg;
    MeshRenderer textRend;

    SoundControl soundControl;

    float lastererY;
    float lasterY;
    float lastY;

    // Use this for initialization
    public void fastStart()
    {
        iconImg = GetComponent<SpriteRenderer>();
        textRend = transform.GetChild(0).GetComponent<MeshRenderer>();

        levelParent = GameObject.Find("LevelVisuals").transform;
        soundControl = levelParent.GetComponent<LevelRewards>().mc.soundControl;

        // A missing or zero stored position means level 1.
        if (PlayerPrefs.GetInt(uid) > 0)
        {
            oldPosition = PlayerPrefs.GetInt(uid);
        }
        else
        {
            oldPosition = 1;
        }

        text.text = string.Empty + playerName;

        //new position needed?
        if (oldPosition != position)
        {
            // Moving back to a lower level snaps there without a jump.
            if (oldPosition > position || oldPosition == 0)
            {
                PlayerPrefs.SetInt(uid, position);
                oldPosition = position;
            }
            else //going to new position, another sticker to position
            {
                startPos = levelParent.GetChild(oldPosition).position;
                startPos.y = ground;

                endPos = levelParent.GetChild(position).position;
                endPos.y = ground;

                // A random negative start and a random speed change make icons that jump together
                // move out of step.
                jumpTime = Random.Range(-0.2f, 0.0f);
                jumpSpeed += Random.Range(-0.15f, 0.15f);

                PlayerPrefs.SetInt(uid, position);
            }
        }

        Vector3 tPos = levelParent.GetChild(oldPosition).position;
        tPos.y = ground;
        transform.position = tPos;
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps three frames of height history: a frame where the height fell and then rose marks
        // a bounce.
        if (lasterY < transform.position.y && lastererY > lasterY)
        {
            if (Random.Range(0.0f, 1.0f) > 0.5f)
            {
                soundControl.playSound(soundControl.bounce1);
            }
            else
            {
                soundControl.playSound(soundControl.bounce2);
            }
        }

        if (oldPosition != position && !mc.moving && mc.sd.currentScreen == "levels" && !mc.freezeMovement && !mc.tracker.iconChooser.choosing)
        {
            // Progress per second is jumpSpeed divided by the x distance, so the icon moves at
            // jumpSpeed in world units; with a distance of 3.4 and a speed of 3.4, the jump takes
            // one second.
            jumpTime += Time.unscaledDeltaTime * (1.0f / (endPos.x - startPos.x)) * jumpSpeed;

            if (jumpTime > 1.0f)
            {
                jumpTime = 1.0f;
                oldPosition = position;
            }

            if (jumpTime > 0)
            {
                Vector3 nevPos = startPos + (endPos - startPos) * (jumpTime);

                // The curve is sampled by the distance travelled in x, and its height is scaled by
                // 0.65.
                nevPos.y = ground + bounceCurve.Evaluate(jumpTime * (endPos.x - startPos.x)) * (0.65f);

                transform.position = nevPos;
            }
        }
        else if (transform.position.y - ground > 0.1f)
        {
            Vector3 fallPos = transform.position;
            // Mathf.Lerp clamps its factor to 1, so this sets y to the ground in one step.
            fallPos.y = Mathf.Lerp(fallPos.y, ground, 3 * 1.0f);
            transform.position = fallPos;
        }

        else if (position == oldPosition)
        {
            // Checking the text makes this run once, because the block disables that text.
            if (localIndex > 0 && textRend.enabled)
            {
                textRend.enabled = false;
                iconImg.sortingOrder = localIndex + 17;

                float layerPadding = localTotals * localDist * 0.5f;
                // With 3 icons the base offset is -0.525 + 0.35 × index: index 1 gives -0.175,
                // then -0.605 after the gap; index 2 gives 0.175, then 0.605.
                float flatDistance = -layerPadding + localIndex * localDist;

                if (flatDistance >= 0.0f)
                {
                    flatDistance += 0.43f;
                }
                else
                {
                    if (localTotals % 2 == 0)
                    {
                        flatDistance += 0.21f;
                    }
                    flatDistance -= 0.43f;
                }

                transform.position += Vector3.right * flatDistance;
                transform.position += Vector3.down * localDist * 0.45f;

                transform.localScale *= 0.65f;
            }

            if (localIndex == 0)
            {
                // This order sits above every stacked icon, the highest of which is localTotals +
                // 16.
                iconImg.sortingOrder = localTotals + 18;
            }
        }

        lastererY = lasterY;
        lasterY = lastY;
        lastY = transform.position.y;
    }
}
