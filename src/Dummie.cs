using UnityEngine;

public class Dummie : MonoBehaviour
{
    Rigidbody2D rb;
    bool toBeRemoved;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        rb.AddForce(Physics.gravity * rb.mass);
    }

    public void removeFromUse()
    {
        // Detached before deactivating, so the trail stays visible.
        transform.Find("Trail").SetParent(null);
        this.gameObject.SetActive(false);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!toBeRemoved)
        {
            // The flag stops later collisions rescheduling removal; the string must match the
            // method name.
            Invoke("removeFromUse", 0.4f);
            toBeRemoved = true;
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
