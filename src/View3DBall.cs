/*
 * Shows a rotating preview of the selected ball under the child named "Ball". LoadBall swaps in a
 * new prefab copy and makes it spin, and the Show and Hide methods toggle the holder. While the
 * holder is visible, Update replays circleAnimation every 1.9 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class View3DBall : MonoBehaviour
{
    public static View3DBall Instance;
    Transform ballParent;
    GameObject ball;
    public ParticleSystem circleAnimation;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Awake needs a child named "Ball", and the preview starts hidden.
        ballParent = transform.Find("Ball");

        Hide3DBall();
    }

    private float timer;
    const float countTimer = 1.9f;
    // Update is called once per frame
    void Update()
    {
        if (ballParent.gameObject.activeSelf)
        {
            // The timer keeps its value while the ball is hidden, so the first replay after
            // showing may come sooner than 1.9 s.
            timer += Time.deltaTime;
            if (timer >= countTimer)
            {
                timer = 0;
                circleAnimation.Play();
            }
        }
    }

    public void Show3DBall()
    {
        ballParent.gameObject.SetActive(true);
    }

    public void Show3DBall(float delay)
    {
        // Stopping all coroutines cancels any earlier delayed show, so only the latest delay
        // applies.
        StopAllCoroutines();
        StartCoroutine(_Show3DBall(delay));
    }

    IEnumerator _Show3DBall(float delay)
    {
        yield return new WaitForSeconds(delay);
        // After the wait, the ball appears only if the home screen is centred on the shop and the
        // shop is centred on its ball page.
        if (HomeController.Instance.currentCenter == HomeController.Instance.shopTrans && ShopManager.Instance.currentCenter == ShopManager.Instance.ballShopTrans)
        {
            ballParent.gameObject.SetActive(true);
        }
    }

    public void Hide3DBall()
    {
        ballParent.gameObject.SetActive(false);
    }

    public void LoadBall(int Id)
    {
        if (ball != null)
        {
            Destroy(ball);
        }
        // Id is 1-based, so Id 1 uses ballPrefabs[0]. The previous preview is destroyed first, so
        // only one exists at a time.
        ball = Instantiate(PrefabSupport.Instance.ballPrefabs[Id - 1], Vector3.zero, Quaternion.identity);
        ball.transform.SetParent(ballParent);
        ball.transform.SetRotation(new Vector3(30, 55, 0), Space.Self);
        ball.transform.SetLocalPosition(Vector3.zero);
        ball.transform.SetScale(2);
        // Adds a RotateObject spinning at 300 degrees per second about X in the LEFT direction.
        RotateObject rotator = ball.AddComponent<RotateObject>();
        rotator.rotateSpeed = 300;
        rotator.axisType = AxisType.X;
        rotator.rotateType = RotateType.LEFT;
    }
}
