/*
 * Builds a tray of colour swatches at start, in two rows of one-unit squares, and lets the player
 * tap a swatch to recolour the background sprite or the shooter's player colour. A vertical drag
 * of more than three world units slides the tray between its scene position and a hidden spot five
 * units lower.
 */
using UnityEngine;

public class ColorTray : MonoBehaviour
{
    public Color[] backgroundColors;
    public Color[] playerColors;
    public Sprite empty;

    public Shooter shooter;
    public SpriteRenderer bg;

    private GameObject[] bgButtons;
    private GameObject[] pButtons;

    private Vector3 mouseDown;
    private Vector3 mouseUp;

    private bool shown;

    private Vector3 showPos;
    private Vector3 hidePos;

    // Start is called before the first frame update
    void Start()
    {
        bgButtons = new GameObject[backgroundColors.Length];
        pButtons = new GameObject[playerColors.Length];

        showPos = transform.position;
        hidePos = showPos + Vector3.down * 5f;
        transform.position = hidePos;

        for (int i = 0; i < backgroundColors.Length; i++)
        {
            bgButtons[i] = new GameObject();
            bgButtons[i].transform.SetParent(transform, false);
            bgButtons[i].AddComponent<SpriteRenderer>();
            bgButtons[i].GetComponent<SpriteRenderer>().sprite = empty;
            bgButtons[i].GetComponent<SpriteRenderer>().color = backgroundColors[i];
            bgButtons[i].GetComponent<SpriteRenderer>().sortingOrder = 200;

            // Background swatches sit one unit apart on row y 0, and player swatches sit on row y
            // -1 below them; with the 0.5 tap radius, the touch areas just meet.
            bgButtons[i].transform.localPosition = Vector3.right * 1 * i;

        }

        for (int i = 0; i < playerColors.Length; i++)
        {
            pButtons[i] = new GameObject();
            pButtons[i].transform.SetParent(transform, false);
            pButtons[i].AddComponent<SpriteRenderer>();
            pButtons[i].GetComponent<SpriteRenderer>().sprite = empty;
            pButtons[i].GetComponent<SpriteRenderer>().color = playerColors[i];
            pButtons[i].GetComponent<SpriteRenderer>().sortingOrder = 200;

            pButtons[i].transform.localPosition = Vector3.right * 1 * i + Vector3.down * 1;

        }
    }

    // Update is called once per frame
    void Update()
    {
        // Converts the screen point to world space and zeroes z, so distances use only x and y.
        Vector3 mouseRay = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouseRay.z = 0;

        if (Input.GetMouseButtonDown(0))
        {
            mouseDown = mouseRay;
        }


        // Taps are checked on release against swatch centres, and break keeps only the first
        // swatch hit in each row.
        if (Input.GetMouseButtonUp(0))
        {
            mouseUp = mouseRay;

            for (int i = 0; i < backgroundColors.Length; i++)
            {
                if (Vector3.Distance(mouseRay,bgButtons[i].transform.position) < 0.5f)
                {
                    bg.color = backgroundColors[i];
                    break;

                }
            }

            for (int i = 0; i < playerColors.Length; i++)
            {
                if (Vector3.Distance(mouseRay, pButtons[i].transform.position) < 0.5f)
                {
                    shooter.pColor = playerColors[i];
                    // A child named "sample" previews the chosen player colour.
                    transform.Find("sample").GetComponent<SpriteRenderer>().color = playerColors[i];
                    break;

                }
            }
        }


        // The swipe test runs in the release frame, once both points are set, and clearing them
        // afterwards makes each press-release pair count once. A drag up of more than 3 units
        // shows the tray, a drag down of more than 3 hides it, and anything smaller changes
        // nothing.
        if (mouseDown != Vector3.zero && mouseUp != Vector3.zero)
        {
            if (mouseUp.y > mouseDown.y + 3f)
            {
                if (!shown)
                {
                    shown = true;
                    transform.position = showPos;
                }
            }

            if (mouseUp.y < mouseDown.y - 3f)
            {
                if (shown)
                {
                    shown = false;
                    transform.position = hidePos;
                }
            }

            mouseDown = Vector3.zero;
            mouseUp = Vector3.zero;
        }
    }
}
