/*
 * Scales four UI bars horizontally to the first PlayerStateController's toilet, hunger, smell and
 * sleep values, read as percentages.
 */
using UnityEngine;

public class PlayerValueTracker : MonoBehaviour
{
    PlayerStateController player;

    public RectTransform toiletMeter;
    public RectTransform eatMeter;
    public RectTransform stinkMeter;
    public RectTransform sleepMeter;

    void Start()
    {
        player = FindObjectOfType<PlayerStateController>();
    }

    void Update()
    {
        if (player != null)
        {
            // Values are floored at 1 so a bar never vanishes: 50 gives scale 0.5, 0 gives 0.01.
            float toilet = Mathf.Max(1f,player.toilet) / 100f;
            float food = Mathf.Max(1f,player.hunger) / 100f;
            float stink = Mathf.Max(1f,player.smell) / 100f;
            float sleep = Mathf.Max(1f,player.sleep) / 100f;

            toiletMeter.localScale = new Vector3(toilet, 1f, 1f);
            eatMeter.localScale = new Vector3(food, 1f, 1f);
            stinkMeter.localScale = new Vector3(stink, 1f, 1f);
            sleepMeter.localScale = new Vector3(sleep, 1f, 1f);
        }
    }
}
