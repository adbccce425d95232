using UnityEngine;
using System.Collections;
/// <summary>
///  helper class that animates flipbook animation
///  
/// </summary>
class AnimateTileTexture : MonoBehaviour
{
    private int index = 0;
    public  int columns = 2;
    public  int rows = 2;
    public  float framesPerSecond = 10f;
    void Start()
    {
        StartCoroutine(updateTiling());
        Vector2 uvScale = new Vector2(1.0f / columns, 1.0f / rows);
        //just using first Tile of the sheet
        renderer.sharedMaterial.SetTextureScale("_MainTex", uvScale);
    }

    private IEnumerator updateTiling()
    {
        while (true)
        {
            // calculate index
            index++;
            if (index >= rows * columns)
                index = 0;

            // we build an offset value within the 0 to 1 range
            Vector2 offset = new Vector2((float)index / columns - index / columns, (float)(index / columns) / rows);

            // apply the offset to the material
            renderer.sharedMaterial.SetTextureOffset("_MainTex", offset);
			yield return new WaitForSeconds(1f / framesPerSecond);
        }
    }
}
