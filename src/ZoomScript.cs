using UnityEngine;

public class ZoomScript : MonoBehaviour
{
    public bool zoomOut;
    [SerializeField] private float zoomOutAmount;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Only objects tagged Player react; they must carry a RalphController whose camInst has a
    /// SmoothFollow2D.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Player") {
            GameObject playerInst = collision.gameObject.GetComponent<RalphController>().camInst;
              // Zooming out uses this zone's amount, while zooming in takes no amount.
              if(zoomOut) {
                playerInst.GetComponent<SmoothFollow2D>().ZoomOut(zoomOutAmount);
            } else if (!zoomOut) {
                playerInst.GetComponent<SmoothFollow2D>().ZoomIn();
            }
        }
    }
}
