using UnityEngine;

public class ShooterSplatter : MonoBehaviour
{
    public Splatter splatter;
    private LineRenderer lineRenderer;

    [SerializeField]
    private LayerMask splatterLayer;

    // Use this for initialization
    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        AimAndFire();
    }

    private void AimAndFire()
    {

        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The aim line's end follows the pointer every frame, pressed or not.
        lineRenderer.SetPosition(1, mousePos);
        if (Input.GetMouseButtonDown(0))
        {

            // Casts from this object toward the pointer, only against splatterLayer, and a
            // splatter spawns at the first hit point.
            RaycastHit2D details = Physics2D.Raycast(transform.position, mousePos - (Vector2)transform.position, Mathf.Infinity, splatterLayer);

            //runs if it hits something
            if (details)
            {
                Instantiate(splatter, details.point, Quaternion.identity);
                //splatter gets spawned at the hit point
                //rotation is identity
            }


        }
    }
}
