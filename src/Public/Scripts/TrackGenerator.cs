/*
 * Builds a straight track at load: a row of background pieces, then a start strip followed by 30
 * random parts separated by stretched plain strips, with a checkpoint near the end of each strip,
 * then a second background row covering the generated length.
 */
using UnityEngine;

public class TrackGenerator : MonoBehaviour {

    public GameObject				plain;
    public GameObject[]				parts;
    public GameObject[]				fons;
    public GameObject				checkpoint;
    public float					lastPos = 0.0f;

    void Awake (){
        if (!enabled)
            return;

        lastPos = 1200;
        // 1200 / 10 rounds to 120, so 121 pieces are placed at 10 unit spacing.
        for (int i = 0; i < Mathf.RoundToInt (lastPos / 10.0f) + 1; i++) {
            GameObject fon = Instantiate (fons [0], new Vector3 (i * 10.0f, 0.05f, 13.0f), Quaternion.identity) as GameObject;
            fon.transform.eulerAngles = new Vector3 (0, Random.Range (-15.0f, 15.0f), 0);
            fon.transform.localScale = new Vector3 (Random.Range (1.6f, 2.0f), Random.Range (1.6f, 2.0f), Random.Range (1.6f, 2.0f));
        }

        lastPos = 3;
        Insert (plain, 10);
        for (int i = 0; i < 30; i++) {
            int rand = Random.Range (0, parts.GetLength (0));
            Insert (parts [rand], 1);
            Insert (plain, Random.Range (2.0f, 7.0f));
            // lastPos is now the far end of the plain strip just inserted, so the checkpoint sits
            // 2 units before the next part.
            Instantiate (checkpoint, new Vector3 (lastPos - 2, 0, 0), Quaternion.identity);
        }

        for (int i = 0; i < Mathf.RoundToInt (lastPos / 10.0f) + 1; i++) {
            GameObject fon = Instantiate (fons [0], new Vector3 (i * 10.0f, 0, 10.0f), Quaternion.identity) as GameObject;
            fon.transform.eulerAngles = new Vector3 (0, Random.Range (-15.0f, 15.0f), 0);
            fon.transform.localScale = new Vector3 (Random.Range (1.6f, 2.0f), Random.Range (1.6f, 2.0f), Random.Range (1.6f, 2.0f));
        }
    }

    void Insert (GameObject obj, float scaleCoeff) {
        float length = obj.GetComponent <TrackObject>().length;
        obj.GetComponent <TrackObject>().enabled = false;

        // Centers the clone half its scaled length past lastPos; for length 20, coefficient 10 and
        // lastPos 3 the center is at X 103.
        GameObject piece = Instantiate (obj, new Vector3 (lastPos + length * scaleCoeff * 0.5f, 0, 0), Quaternion.identity) as GameObject;
        piece.transform.localScale = new Vector3 (piece.transform.localScale.x * scaleCoeff, piece.transform.localScale.y, 5);
        
        // Advancing by 0.1 less per scaled unit makes neighbours overlap slightly; the same
        // example moves lastPos to 202.
        lastPos += (length - 0.1f) * scaleCoeff;
    }

    void Update (){
    }
}
