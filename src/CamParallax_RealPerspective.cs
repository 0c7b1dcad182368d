/*
 * Puts each object tagged "Parallax" onto a layer chosen by its depth at scene start. A z of -25
 * goes to the foreground layer, and 25, 50, 75 and 100 go to background layers one to four. Any
 * other depth keeps its layer. Afterwards each direct child of this object is activated.
 */
using UnityEngine;

public class CamParallax_RealPerspective : MonoBehaviour
{
    [Header("Layers")]
    [SerializeField] LayerMask foregroundLayer;
    [SerializeField] LayerMask backgrounLayer1;
    [SerializeField] LayerMask backgrounLayer2;
    [SerializeField] LayerMask backgrounLayer3;
    [SerializeField] LayerMask backgrounLayer4;

    [Header("Parallax Settings (does nothing)")]
    [SerializeField] float orthoSizePerStep;

    private void Start()
    {
        GameObject[] parallaxObjects = GameObject.FindGameObjectsWithTag("Parallax");
        for (int i = 0; i < parallaxObjects.Length; i++)
        {
            // The cast truncates toward zero, so z = 25.9 still matches case 25 while 24.9 matches
            // no case.
            switch ((int)parallaxObjects[i].transform.position.z)
            {
                // So it will be sorted to the corresponding layers.
                case -25:
                    parallaxObjects[i].layer = ToLayer(foregroundLayer);
                    break;
                case +25:
                    parallaxObjects[i].layer = ToLayer(backgrounLayer1.value);
                    break;
                case +50:
                    parallaxObjects[i].layer = ToLayer(backgrounLayer2.value);
                    break;
                case +75:
                    parallaxObjects[i].layer = ToLayer(backgrounLayer3.value);
                    break;
                case +100:
                    parallaxObjects[i].layer = ToLayer(backgrounLayer4.value);
                    break;
            }
        }

        foreach (Transform t in transform)
            t.gameObject.SetActive(true);
    }

    public int ToLayer(int bitmask)
    {
        // Returns the index of the highest set bit by shifting right until only 1 remains, so 10
        // (binary 1010) shifts three times to give 3. A zero or negative mask returns 31.
        int result = bitmask > 0 ? 0 : 31;
        while (bitmask > 1)
        {
            bitmask = bitmask >> 1;
            result++;
        }
        return result;
    }

}
