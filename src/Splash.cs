/*
 * Attaches itself to the target while keeping its world position, then builds its SpriteMask from
 * the target's whole texture.
 */
using UnityEngine;

public class Splash : MonoBehaviour {
    SpriteRenderer sprite;
    SpriteMask mask;

    public GameObject target;

    Texture2D maskTex;
    // Use this for initialization
    void Start () {
        sprite = GetComponent<SpriteRenderer>();
        mask = GetComponent<SpriteMask>();

        maskTex = target.GetComponent<SpriteRenderer>().sprite.texture;

        transform.SetParent(target.transform, true);
        // The pivot comes from the local position after reparenting, with x scaled by 1.8.
        mask.sprite = Sprite.Create(maskTex, new Rect(0, 0, maskTex.width, maskTex.height), Vector2.right * transform.localPosition.x * 1.8f + Vector2.up * transform.localPosition.y);
    }

    void Update () {
    }
}
