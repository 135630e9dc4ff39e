/*
 * Fades in a colored gate on a spline point as the player approaches it, and can run it as a troll
 * gate that cycles through wrong colors before settling on its real one. Init sets its position,
 * collider offset and starting transparent color, and for troll gates builds the list of decoy
 * colors and starts the first color change. FixedUpdate compares the player's track position with
 * the point's distance to pick the moment to switch a troll gate back to its real color and to
 * drive the fade-in. Color changes run as coroutines that chain through ChangeRandomColor until
 * isLoadCorrectGate is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class ColorGate : MonoBehaviour {

    public CSplinePoint point;
    public Color gateColor;

    Transform body;
    Renderer gateRender;
    public BoxCollider gateCollider;

    Color mainColor;
    public bool isTrollGate;
    float changeColorTimer;
    int changeColorCount;
    List<Color> listColor;
    bool isLoadCorrectGate;
    public float timeAppear;
    TextMesh lbTimer;

    float deltaDistance;
    const float maxAlphaDistance = 15;
    const float startFadeInDistance = 180;
    const float endFadeInDistance = 150;

    // Use this for initialization
    public void Init(bool trollGate, float currentPlayerDistance)
    {
        transform.position = point.position;
        transform.rotation = point.rotation;

        gateCollider = gameObject.GetComponent<BoxCollider>();
        // Collider center moves back along Z in proportion to speed; at speed 20 it sits 1 unit
        // behind the gate.
        gateCollider.center = new Vector3(0, 0, -0.05f * InfiniteRun.Instance.Controller.Speed);

        lbTimer = transform.Find("TimeAppear").gameObject.GetComponent<TextMesh>();
        if (!GSetting.IsRelease)
        {
            timeAppear = point.timeAppear;
            lbTimer.gameObject.SetActive(true);
            lbTimer.text = timeAppear.ToString();
        }
        else
        {
            lbTimer.gameObject.SetActive(false);
        }

        isTrollGate = trollGate;
        gateRender = transform.Find("Body").gameObject.GetComponent<Renderer>();

        // The gate starts fully transparent; FixedUpdate fades it in.
        Color temp = point.listColor[0];
        temp.a = 0;
        SetColor(temp);
        gateColor = point.listColor[0]; // Make sure gateColor is set after SetColor
        if (isTrollGate)
        {
            float distance = point.distance - currentPlayerDistance;
            float timeToGo = distance / InfiniteRun.Instance.Controller.Speed;
            // The travel time before the gate, minus half a second, is split into three color
            // slots. For example, 100 units at speed 20 gives 5 s, so each slot lasts 1.5 s.
            changeColorTimer = ((timeToGo - 0.5f) / 3f);
            mainColor = point.listColor[0];

            listColor = new List<Color>();
            listColor.Add(GSetting.Colors[0]);
            listColor.Add(GSetting.Colors[1]);
            listColor.Add(GSetting.Colors[2]);
            listColor.Add(GSetting.Colors[3]);

            // The gate's real color is taken out of the decoys; if it is not one of
            // GSetting.Colors, all four stay in the list.
            listColor.Remove(point.listColor[0]);
            isLoadCorrectGate = false;
            ChangeRandomColor();

            Debug.Log("Troll Gate Timer: " + timeToGo);
        }
    }
    
    void FixedUpdate()
    {
        if (isTrollGate)
        {
            float deltaCheckCorrentColor = point.distance - InfiniteRun.Instance.currPosition;
            // Once the gate is less than 0.3 seconds of travel away, cycling stops and the real
            // color fades in, only once.
            if (!isLoadCorrectGate && deltaCheckCorrentColor < (0.3f * InfiniteRun.Instance.Controller.Speed))
            {
                isLoadCorrectGate = true;
                StopAllCoroutines();
                ChangeCorrectColor();
            }
        }

        // The player position is shifted by 5, so fading is measured as if the gate were 5 units
        // farther away.
        deltaDistance = point.distance - (InfiniteRun.Instance.currPosition - 5);

        // Past 180 units the gate stays invisible; between 180 and 150 alpha rises linearly, (180
        // - d) / 30, so 165 gives 0.5. Below 150 nothing is reset and the last color set stays.
        if (deltaDistance > startFadeInDistance)
        {
            Color temp = gateColor;
            if (temp.a != 0)
            {
                temp.a = 0;
                SetColor(temp);
            }
        }
        else if (deltaDistance >= endFadeInDistance && deltaDistance < startFadeInDistance)
        {
            Color temp = gateColor;
            temp.a = Mathf.Abs(startFadeInDistance - deltaDistance) / 30;
            SetColor(temp * GSetting.Intensity);
        }
    }

    void ChangeRandomColor()
    {
        // Picks an index from 0 to Count - 1; with three colors the range 0 to 299 divided by 100
        // truncates to 0, 1 or 2.
        int rand = (int)((UnityEngine.Random.RandomRange(0f, listColor.Count * 100f - 1f)) / 100f);
        StartCoroutine(_ChangeColor(listColor[rand], 0.3f));
    }

    void ChangeCorrectColor()
    {
        StartCoroutine(_ChangeColor(mainColor, 0.3f));
    }

    /// <summary>
    /// gateColor is updated right away, so FixedUpdate fades toward the target color while the
    /// blend runs. After the 0.3 s blend the wait is changeColorTimer - 0.3, so each color lasts
    /// one slot before the next random pick.
    /// </summary>
    IEnumerator _ChangeColor(Color newColor, float timer)
    {
        Color oldColor = gateColor;
        gateColor = newColor;
        Color color = oldColor;
        if (timer > 0)
        {
           // Fade up
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                color = Color.Lerp(oldColor, newColor, t);
                SetColor(color * GSetting.Intensity);
                yield return null;
            }
        }
        
        SetColor(newColor * GSetting.Intensity);

        if (!isLoadCorrectGate)
        {
            yield return new WaitForSeconds(changeColorTimer - 0.3f);
            ChangeRandomColor();
        }
    }

    void SetColor(Color color)
    {
        gateRender.materials[0].SetColor("_Color", color);
        gateRender.materials[0].SetColor("_EmissionColor", color);
    }

    
}
