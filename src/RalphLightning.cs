/*
 * Casts a lightning bolt from a start point along a direction and toggles what it strikes. The ray
 * passes through WaterPass objects. The bolt ends at the first other hit, or at full length when
 * there is none, and a Magnet or Machine there is toggled, along with one touching it. lastMagnet
 * keeps the most recently switched-on target, so switching on a new one switches the old one back.
 */
using UnityEngine;
using DigitalRuby.LightningBolt;
public class RalphLightning : MonoBehaviour
{
    [SerializeField] GameObject lightningBoltPrefab;
    [SerializeField] LayerMask solidLayer;
    /// <summary>
    /// One bolt instance is reused: each call to Fire moves its LightningStart and LightningEnd
    /// children and then triggers it.
    /// </summary>
    public GameObject lightningBoltInst;
    public GameObject lastMagnet;
    /// <summary>
    /// The ray's maximum reach, and the bolt's length when nothing solid is hit.
    /// </summary>
    [SerializeField] float lenght = 7f;
    // Start is called before the first frame update
    void Start()
    {
        lightningBoltInst = Instantiate(lightningBoltPrefab);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Fire(Vector2 startPos, Vector2 direction)
    {
        lightningBoltInst.transform.Find("LightningStart").position = startPos;
     
        RaycastHit2D[] hit = Physics2D.RaycastAll(startPos, direction, lenght, solidLayer);
        if (hit.Length > 0)
        {
            // Counts the WaterPass hits before the first solid one, which the hits' order by
            // distance puts at hit[countOfTags].
            int countOfTags = 0;
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i].transform.CompareTag("WaterPass"))
                {
                    countOfTags++;
                }
                else
                {
                    break;
                }
            }
            // Only pass-through hits: the bolt runs its full length and nothing is toggled.
            // Returning here keeps Trigger to one call.
            if (countOfTags == hit.Length)
            {
                lightningBoltInst.transform.Find("LightningEnd").position = startPos + direction * lenght;
                lightningBoltInst.GetComponent<LightningBoltScript>().Trigger();
                return;
            }
            int sub = countOfTags;
            int range = 1;
            if (hit.Length > countOfTags + 1)
            {
                for (int i = countOfTags; i < hit.Length; i++)
                {
                    // Two hits under 0.01 apart, such as 3.000 and 3.005, count as touching, and
                    // range 2 toggles both. Only a pair that starts at the first solid hit counts.
                    if (i == countOfTags && i != hit.Length - 1 && hit[i].distance + 0.01f > hit[i + 1].distance)
                    {
                        sub = i;
                        range = 2;
                    }
                }
            }

            lightningBoltInst.transform.Find("LightningEnd").position = hit[countOfTags].point;
            if (sub == countOfTags)
            {
                for (int i = sub; i < sub + range; i++)
                {
                    if (hit[i].transform.CompareTag("Magnet"))
                    {
                        // An active magnet is switched off and nothing stays remembered. An
                        // inactive one is switched on, the previous target is toggled back, and
                        // this one is remembered.
                        if (hit[i].transform.GetComponent<Magnet>().activated == true)
                        {
                            hit[i].transform.GetComponent<Magnet>().Activate();
                            lastMagnet = null;
                        }
                        else if (hit[i].transform.GetComponent<Magnet>().activated == false)
                        {
                            hit[i].transform.GetComponent<Magnet>().Activate();

                            // With range 2 and two inactive magnets touching, the first is
                            // switched on and remembered. The second then switches on, and this
                            // call turns the first off again.
                            if (lastMagnet != null)
                            {
                                ToggleLastMagnet();
                            }

                            lastMagnet = hit[i].transform.gameObject;
                        }
                    }
                    else if (hit[i].transform.CompareTag("Machine"))
                    {
                        // For a machine, a hit releases it when wait is true. A moving machine is
                        // halted instead and becomes the remembered target. For example, with
                        // magnet A on and remembered, hitting a moving machine halts it, turns A
                        // off and remembers the machine.
                        if (hit[i].transform.GetComponent<MovePlatform>().wait == true)
                        {
                            hit[i].transform.GetComponent<MovePlatform>().wait = !hit[i].transform.GetComponent<MovePlatform>().wait;
                            lastMagnet = null;
                        }
                        else if (hit[i].transform.GetComponent<MovePlatform>().wait == false)
                        {
                            hit[i].transform.GetComponent<MovePlatform>().wait = !hit[i].transform.GetComponent<MovePlatform>().wait;
                            if(lastMagnet!=null)
                            {
                                ToggleLastMagnet();
                            }

                            lastMagnet = hit[i].transform.gameObject;

                        }

                    }
                }
            }
        }
        else
        {
            lightningBoltInst.transform.Find("LightningEnd").position = startPos + direction * lenght;
        }
        lightningBoltInst.GetComponent<LightningBoltScript>().Trigger();
    }

    // lastMagnet holds a magnet or a halted machine; each is toggled by its kind.
    void ToggleLastMagnet()
    {
        // Any tag other than Magnet is treated as a machine with a MovePlatform.
        if (lastMagnet.CompareTag("Magnet"))
        {
            lastMagnet.GetComponent<Magnet>().Activate();
        }
        else
        {
            lastMagnet.GetComponent<MovePlatform>().wait = !lastMagnet.GetComponent<MovePlatform>().wait;
        }
    }
}
