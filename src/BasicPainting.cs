/*
 * Builds a sprite from two textures. It first copies every pixel of originalTexture with nonzero
 * alpha, then overwrites all rows but the top 40 with targetTexture, so only those top 40 rows
 * keep the original. The sprite's pivot is at its centre.
 */
using UnityEngine;

public class BasicPainting : MonoBehaviour
{
    public Texture2D targetTexture, originalTexture;
    public Texture2D tmpTexture;

    // Start is called before the first frame update
    void Start()
    {
        tmpTexture = new Texture2D(originalTexture.width, originalTexture.height);
        for (int i = 0; i < tmpTexture.height; i++)
        {
            for (int j = 0; j < tmpTexture.width; j++)
            {
                    if (originalTexture.GetPixel(j, i).a > 0)
                    {
                        tmpTexture.SetPixel(j, i, originalTexture.GetPixel(j, i));
                    }
                }
            }
         print(tmpTexture.height);
         
         for (int i = 0; i <tmpTexture.height- 40; i++)
         {
             for (int j = 0; j < tmpTexture.width; j++)
             {
                     tmpTexture.SetPixel(j, i, targetTexture.GetPixel(j, i));
             }
         }
         tmpTexture.Apply();

         GetComponent<SpriteRenderer>().sprite = Sprite.Create(tmpTexture, new Rect(0, 0, tmpTexture.width, tmpTexture.height), Vector2.right*0.5f + Vector2.up*0.5f);

    }
}
