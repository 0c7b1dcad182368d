using UnityEngine;
using UnityEngine.UI;

public class KeepPlayerName : MonoBehaviour
{
    public string name;
    // Start is called before the first frame update
    void Start()
    {
        // The stored name is copied into the field and the field is focused, so the player can
        // type at once.
        name = CarryoverInfo.Instance.playerName;
        GetComponent<InputField>().text = name;
        GetComponent<InputField>().Select();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
