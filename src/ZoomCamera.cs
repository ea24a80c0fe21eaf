/*
 * Shows this camera as a strip along the top of the screen that trails the mouse. While show is
 * true, the viewport height grows from 0 to its authored height over 1 / moveSpeed seconds and the
 * camera eases toward the mouse's world point. When show is false, the strip shrinks back and the
 * camera is disabled.
 */
using UnityEngine;

public class ZoomCamera : MonoBehaviour {

    public bool show;

	public float moveSpeed;
	float moveTime;

	float showPos;

	Camera cam;

	// Use this for initialization
	void Start () 
	{
		cam = GetComponent<Camera> ();
		showPos = cam.rect.height;
		cam.enabled = false;
	}

	void Update()
	{
        if (show)
        {
            cam.enabled = true;

            if (moveTime < 1)
            {

                Rect r = cam.rect;
                r.height = showPos * moveTime;
                // y = 1 - height keeps the strip's top edge at the screen's top, so a height of
                // 0.15 gives y 0.85.
                r.y = 1 - r.height;

                cam.rect = r;

                moveTime += Time.deltaTime * moveSpeed;

                if (moveTime > 1)
                {
                    r.height = showPos;
                    r.y = 1 - r.height;
                    cam.rect = r;
                }

            }

            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            pos.z = -10;
            pos.y = pos.y;

            // A factor of 13 * deltaTime closes about a fifth of the gap each frame at 60 fps.
            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * 13);

        }
        else
        {
            if(moveTime > 0)
            {
                Rect r = cam.rect;
                r.height = showPos * moveTime;
                r.y = 1 - r.height;

                cam.rect = r;

                moveTime -= Time.deltaTime * moveSpeed;

                if (moveTime < 0)
                {

                    r.height = 0;
                    cam.rect = r;

                    cam.enabled = false;
                }
            }
        }
	}

}
