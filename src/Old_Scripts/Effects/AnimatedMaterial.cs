/*
 * Steps the renderer's own material through the cells of an 8 by 8 texture atlas, one cell each
 * time the timer built from frame time times speed reaches 1.
 */
using UnityEngine;
 
public class AnimatedMaterial : MonoBehaviour {

    public float					speed = 1.0f;
    private float					matTimer;
    private int						matAnimOffsetX;
    private int						matAnimOffsetY;
    private Material				mat;

    void Start (){
        mat = renderer.material;
    }

    void Update () {
        matTimer += Time.deltaTime * speed;
        if (matTimer >= 1){
            matTimer = 0;
            matAnimOffsetX++;
            if (matAnimOffsetX > 7){
                matAnimOffsetX = 0;
                matAnimOffsetY++;
                if (matAnimOffsetY > 7){
                    matAnimOffsetY = 0;
                }
            }
            // Looping after column 4 of the last row keeps 61 of the 64 cells in use.
            if (matAnimOffsetY == 7 && matAnimOffsetX == 5){
                matAnimOffsetX = 0;
                matAnimOffsetY = 0;
            }
            // Row 0 maps to the top strip of the atlas: the V offset is 1 - 0.125 = 0.875.
            mat.mainTextureOffset = new Vector2 (matAnimOffsetX * 0.125f, 1.0f - (matAnimOffsetY + 1) * 0.125f);
        }
        
    }
}
