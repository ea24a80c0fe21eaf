/*
 * Animates a spawned sprite. Its scale follows sizeCurve over aliveTime, it drifts by velocity per
 * second, and it turns rotationalSpeed degrees each frame.
 */
using UnityEngine;

public class Effects : MonoBehaviour {
    public AnimationCurve sizeCurve;
    public float speed;
    float aliveTime;
    public float rotationalSpeed;
    public Vector3 velocity;
    
    Vector3 defScale;
    SpriteRenderer sprite;
    public bool fade;
	// Use this for initialization
	void Start () {
        defScale = transform.localScale;
        sprite = GetComponent<SpriteRenderer>();
        
    }
	
	// Update is called once per frame
	void Update () {
        transform.localScale = defScale * sizeCurve.Evaluate(aliveTime);
        transform.position += velocity * Time.deltaTime;
        transform.Rotate(Vector3.forward * rotationalSpeed);
        if (fade)
        {
            Color temp = sprite.color;
            // Alpha is 1 - aliveTime, so with speed 2 it is fully faded after half a second.
            temp.a = (1 - aliveTime);
            sprite.color = temp;
        }
        aliveTime += Time.deltaTime * speed;
    }
}
