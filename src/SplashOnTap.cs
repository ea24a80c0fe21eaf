using UnityEngine;

public class SplashOnTap : MonoBehaviour
{
    public Splatter splatter;

    [SerializeField]
    private LayerMask splatterLayer;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Tap();
    }

    private void Tap()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Casts the camera ray through the tap against 2D colliders on splatterLayer, which
            // also works with a perspective camera.
            RaycastHit2D details = Physics2D.GetRayIntersection(ray, Mathf.Infinity, splatterLayer);
            if (details.collider == null)
            {
                return;
            }

            //runs if it hits something
            if (details.collider != null)
            {
                Instantiate(splatter, details.point, Quaternion.identity);
                //splatter gets spawned at the hit point
                //rotation is identity                       
            }
        }
    }
}
