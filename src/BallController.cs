/*
 * Drives the player ball. It builds the selected ball model under this object, spins it while
 * running, and recolours its material, shadow and trail. It also reacts to every trigger it
 * enters. OnTriggerEnter is the hub: a ball of the current colour is collected and scored through
 * Earn, and a wrong one calls Die and ends the game unless god mode is on. A colour gate bounces
 * the ball through BlockJump and gives it the gate's first colour, while gold, mystery boxes and
 * miss trackers update GameController. Start must run before SetColor, Run, Jump and the rest,
 * because it finds the child renderers and particle systems they use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BallController : MonoBehaviour
{
	/// <summary>
	/// Singleton slot taken by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static BallController Instance;

    [HideInInspector]
    private bool isLoaded =false;
    /// <summary>
    /// One-based model index; CreateBall subtracts one, so 1 selects the first entry of
    /// ballPrefabs.
    /// </summary>
    private int currBall = 1;
    public Color currColor;

	private GameObject ball;
	private ParticleSystem dieEffect;
	private SpriteRenderer shadow;
	private Collider collider;
    private RotateObject rotateObj;

    /// <summary>
    /// Local Y of the ball at rest and at the peak of a gate bounce; the score label reuses both
    /// values as heights.
    /// </summary>
    private const float blockJumpMin = 1f;
    private const float blockJumpMax = 4f;

    private TextMesh lbScore;
    private Gradient gradient;
    private TrailRenderer trail;
    private ParticleSystem earnEffect;
    private ParticleSystem earnEffect1;
    private ParticleSystem earnEffect20;
    private ParticleSystem earnEffect21;
    private ParticleSystem earnEffect22;

    /// <summary>
    /// Colour-over-lifetime modules of the five earn particle systems, cached once in Start and
    /// given a fresh gradient on every Earn.
    /// </summary>
    private ParticleSystem.ColorOverLifetimeModule earnEffectModule;
    private ParticleSystem.ColorOverLifetimeModule earnEffect1Module;
    private ParticleSystem.ColorOverLifetimeModule earnEffect20Module;
    private ParticleSystem.ColorOverLifetimeModule earnEffect21Module;
    private ParticleSystem.ColorOverLifetimeModule earnEffect22Module;

    void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}
	}

	// Use this for initialization
	void Start()
    {
        if (!isLoaded)
        {
            isLoaded = true;
            currBall = PlayerData.Instance.CurrBall;
            CreateBall();
        }
        else if (currBall != PlayerData.Instance.CurrBall)
        {
            Destroy(ball.gameObject);
            currBall = PlayerData.Instance.CurrBall;
            CreateBall();
        }
        // Children named "Trail", "Die", "Shadow", "Score" and "Earn" must exist, or these lookups
        // throw.
        trail = transform.Find("Trail").gameObject.GetComponent<TrailRenderer>();
        dieEffect = transform.Find("Die").gameObject.GetComponent<ParticleSystem>();
		collider = gameObject.GetComponent<BoxCollider> ();
		shadow = transform.Find("Shadow").gameObject.GetComponent<SpriteRenderer> ();
		lbScore = transform.Find("Score").gameObject.GetComponent<TextMesh>();
        earnEffect = transform.Find("Earn").gameObject.GetComponent<ParticleSystem>();
        // The earn burst is a small tree: "Earn" has two children, and its second child has two
        // more.
        earnEffect1 = earnEffect.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        earnEffect20 = earnEffect.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        earnEffect21 = earnEffect20.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        earnEffect22 = earnEffect20.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();

        earnEffectModule = earnEffect.colorOverLifetime;
        earnEffect1Module = earnEffect1.colorOverLifetime;
        earnEffect20Module = earnEffect20.colorOverLifetime;
        earnEffect21Module = earnEffect21.colorOverLifetime;
        earnEffect22Module = earnEffect22.colorOverLifetime;

        // The starting colour is the first entry of GSetting.Colors; this needs the ball, trail
        // and shadow found above.
        SetColor(GSetting.Colors[0]);
	}

    /// <summary>
    /// Instantiates prefab currBall - 1, names it "Body", parents it at zero local position turned
    /// 90° on Y, and disables the model's own BoxCollider. Balls listed in GSetting.SpecialBalls
    /// get no RotateObject, so rotateObj stays null for them, and Run and StopRun check the same
    /// list before touching it.
    /// </summary>
    private void CreateBall()
    {
        ball = Instantiate(PrefabSupport.Instance.ballPrefabs[currBall -1], Vector3.zero, Quaternion.identity);
        ball.gameObject.name = "Body";

        ball.transform.SetParent(transform);
        ball.transform.SetRotation(new Vector3(0f,90f,0f), Space.Self);
        ball.transform.SetLocalPosition(Vector3.zero);
        ball.GetComponent<BoxCollider>().enabled = false;

        if (!GSetting.SpecialBalls.Contains(currBall))
        {
            rotateObj = ball.gameObject.AddComponent<RotateObject>();
            rotateObj.axisType = AxisType.X;
            rotateObj.rotateType = RotateType.LEFT;

            // The speed is set here, but the spinner starts disabled and only turns on in Run.
            UpdateSpeed();
            rotateObj.enabled = false;
        }

    }

    public void UpdateSpeed()
    {
        // The spin grows by 20% per speed step: step 0 gives 700, step 3 gives 700 × 1.6 = 1120.
        // rotateObj must exist, so this holds only for balls not in SpecialBalls.
        rotateObj.rotateSpeed = 700f * (1f + InfiniteRun.Instance.GetSpeedStep()*0.2f);
    }

	public void SetColor(Color color, float delay){
        StartCoroutine(_SetColor(color, delay));
	}

    /// <summary>
    /// Waits delay seconds and then applies the colour; several calls can overlap, and the last one
    /// to finish wins.
    /// </summary>
    IEnumerator _SetColor(Color color, float delay)
    {
        yield return new WaitForSeconds(delay);

        SetColor(color);
    }

    public void SetColor(Color color)
    {
        currColor = color;
        // The base colour is scaled by ReduceIntensity and the emission by Intensity.
        // OnTriggerEnter divides a ball's emission by Intensity and compares the result with
        // currColor.
        ball.transform.GetChild(0).GetComponent<Renderer>().materials[0].SetColor("_Color", currColor * GSetting.ReduceIntensity);
        ball.transform.GetChild(0).GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", currColor * GSetting.Intensity);

        // The shadow keeps the hue but always takes the fixed alpha from GSetting.ShadownAlpha.
        Color shadowColor = color;
        shadowColor.a = GSetting.ShadownAlpha;
        shadow.color = shadowColor;

        // The trail fades in from 4% alpha to 80% a quarter of the way along, then out to zero at
        // its tail.
        gradient = new Gradient();
        gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color, 1.0f) },
                            new GradientAlphaKey[] { new GradientAlphaKey(0.04f, 0.0f), new GradientAlphaKey(0.80f, 0.25f), new GradientAlphaKey(0.0f, 1.0f) });
        trail.colorGradient = gradient;
    }

	/// <summary>
	/// Spinning is toggled only for non-special balls; for special balls Run and StopRun do
	/// nothing.
	/// </summary>
	public void Run(){
		if (!GSetting.SpecialBalls.Contains(currBall))
		{
			rotateObj.enabled = true;
		}
	}

	public void StopRun(){
        if (!GSetting.SpecialBalls.Contains(currBall))
        {
            rotateObj.enabled = false;
        }
	}

	/// <summary>
	/// The shadow is hidden while airborne and shown again by StopJump.
	/// </summary>
	public void Jump(){
		shadow.gameObject.SetActive (false);
	}

	public void StopJump(){
		shadow.gameObject.SetActive (true);
	}

	/// <summary>
	/// The collider is disabled at once so no further triggers arrive, and the visual teardown is
	/// left to _Die.
	/// </summary>
	public void Die(GameObject target){
        SoundManager.instance.Play(SoundKey.DIE);
        collider.enabled = false;

        StartCoroutine(_Die(target));
	}

    /// <summary>
    /// The zero-second wait defers the rest to a later frame. Then the hit object is hidden, along
    /// with its parent's shadow when the parent is named as a static or moving ball. Finally the
    /// model and shadow are hidden and the death burst plays.
    /// </summary>
    IEnumerator _Die(GameObject target)
    {
        yield return new WaitForSeconds(0f);

        target.SetActive(false);

        if (target.transform.parent.name.Contains("staticball"))
        {
            StaticBall st = target.transform.parent.gameObject.GetComponent<StaticBall>();
            st.shadow.gameObject.SetActive(false);
        }
        else if (target.transform.parent.name.Contains("moveball"))
        {
            MoveBall mt = target.transform.parent.gameObject.GetComponent<MoveBall>();
            mt.shadow.gameObject.SetActive(false);
        }

        ball.gameObject.SetActive(false);
        shadow.gameObject.SetActive(false);
        dieEffect.Play();
    }

	/// <summary>
	/// Undoes Die's hiding of the model and shadow and re-enables the collider; the object that was
	/// hit stays hidden.
	/// </summary>
	public void Revive(){
		ball.gameObject.SetActive (true);
		collider.enabled = true;
		shadow.gameObject.SetActive (true);
	}

	/// <summary>
	/// Adds one point, then tints all five earn systems with a gradient in currColor that fades
	/// from full alpha to zero, and plays the burst.
	/// </summary>
	private void Earn(){

        GameController.Instance.AddScore(1);

        gradient = new Gradient();
        gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(currColor, 0.0f), new GradientColorKey(currColor, 1.0f) },
                            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
        earnEffectModule.color = gradient;
        earnEffect1Module.color = gradient;
        earnEffect20Module.color = gradient;
        earnEffect21Module.color = gradient;
        earnEffect22Module.color = gradient;

        earnEffect.Play();
	}

	/// <summary>
	/// Dispatches on the tag of whatever the ball touches.
	/// </summary>
	void OnTriggerEnter(Collider other){
		if (other.tag == "ColorBall") {
			Color cl = other.transform.GetChild(0).gameObject.GetComponent<Renderer> ().materials [0].GetColor ("_EmissionColor");

			// The emission is divided by Intensity to undo the scaling that SetColor applies, and
			// the result must equal currColor for a collect.
			if (cl / GSetting.Intensity == currColor) {
				other.gameObject.SetActive (false);

                // The parent's name decides the kind. Static and moving balls are marked earned,
                // so their miss trackers later leave the combo alone, and they lose their shadow.
                // Otherwise a grandparent named "colorball" is a trap. Each kind spawns an
                // explosion at its own spline point.
                if (other.transform.parent.name.Contains("staticball"))
                {
                    StaticBall st = other.transform.parent.gameObject.GetComponent<StaticBall>();
                    st.isEarn = true;
					st.shadow.gameObject.SetActive(false);
					InfiniteRun.Instance.CreateBallExplore(st.point, other.transform.localPosition, currColor);
                }
                else if (other.transform.parent.name.Contains("moveball"))
                {
                    MoveBall mt = other.transform.parent.gameObject.GetComponent<MoveBall>();
                    mt.isEarn = true;
					mt.shadow.gameObject.SetActive(false);
					InfiniteRun.Instance.CreateBallExplore(mt.point, other.transform.localPosition, currColor);
                }
				else if(other.transform.parent.parent.name.Contains("colorball")){
					ColorBallTrap bt = other.transform.parent.parent.gameObject.GetComponent<ColorBallTrap> ();
					InfiniteRun.Instance.CreateBallExplore (bt.point, other.transform.localPosition, currColor);
				}

				Earn ();
			} else if (!GSetting.IsGodMode) {
                Die (other.gameObject);
                
				GameController.Instance.ShowEndGame ();
				if (other.transform.parent.name.Contains("staticball")) {
					AnalyticHelper.Song_Fail(GSetting.ListSong[GSetting.SelectedId], GameController.Instance.GetComboMax(), GameController.Instance.GetMistery(), InfiniteRun.Instance.GetProgress(), GameController.Instance.GetScore(), 0, GameController.Instance.GetGold(), "static-fake-ball");
				}
				else if(other.transform.parent.name.Contains("moveball")){
					AnalyticHelper.Song_Fail(GSetting.ListSong[GSetting.SelectedId], GameController.Instance.GetComboMax(), GameController.Instance.GetMistery(), InfiniteRun.Instance.GetProgress(), GameController.Instance.GetScore(), 0, GameController.Instance.GetGold(), "move-fake-ball");
				}
				else if(other.transform.parent.parent.name.Contains("colorball")){
                    ColorBallTrap bt = other.transform.parent.parent.gameObject.GetComponent<ColorBallTrap>();
                    if (!bt.point.isFourBall)
                    {
						AnalyticHelper.Song_Fail(GSetting.ListSong[GSetting.SelectedId], GameController.Instance.GetComboMax(), GameController.Instance.GetMistery(), InfiniteRun.Instance.GetProgress(), GameController.Instance.GetScore(), 0, GameController.Instance.GetGold(), "three-ball");
                    }
                    else
                    {
						AnalyticHelper.Song_Fail(GSetting.ListSong[GSetting.SelectedId], GameController.Instance.GetComboMax(), GameController.Instance.GetMistery(), InfiniteRun.Instance.GetProgress(), GameController.Instance.GetScore(), 0, GameController.Instance.GetGold(), "four-ball");
                    }
				}
			}
		}else if(other.tag == "ColorGate"){
            // The bounce starts even if the gate lacks a ColorGate component; only the recolour
            // depends on it.
            BlockJump();

			ColorGate cg = other.GetComponent<ColorGate> ();
			if (cg) {
				SetColor (cg.point.listColor [0]);
			}
		}else if(other.tag == "Gold"){
			// The GoldItem sits on the trigger's parent. Collecting it plays its burst, adds one
			// gold and hides only the trigger object.
			GoldItem gi = other.transform.parent.gameObject.GetComponent<GoldItem> ();
            if (gi)
            {
				gi.explore.Play();
				GameController.Instance.AddGold (1);
                other.gameObject.SetActive(false);
			}
		}else if(other.tag == "MissStaticTracker"){
			// Passing a miss tracker resets the combo and shows status 0, but only for a real ball
			// not yet collected; fake or earned balls are skipped.
			StaticBall stb = other.transform.parent.gameObject.GetComponent<StaticBall> ();
			if (stb) {
				if (!stb.isFakeBall && !stb.isEarn) {
					GameController.Instance.combo = 0;
					GameController.Instance.ShowScoreStatus (0);
				}
			}
		}else if(other.tag == "MissMoveTracker"){
			MoveBall mb = other.transform.parent.gameObject.GetComponent<MoveBall> ();
			if (mb) {
				if (!mb.isFakeBall && !mb.isEarn) {
					GameController.Instance.combo = 0;
					GameController.Instance.ShowScoreStatus (0);
				}
			}
		}else if(other.tag == "Mistery"){
			// Hides the box model, clears its slot in GameController.misteryBox at boxId, and
			// counts one box.
			MisteryBox mb = other.transform.parent.gameObject.GetComponent<MisteryBox> ();
			if (mb) {
                mb.explore.Play();
                mb.boxTrans.gameObject.SetActive(false);
				GameController.Instance.misteryBox[mb.boxId] = false;
				GameController.Instance.AddMistery (1);
			}
		}
		
	}

    private void BlockJump()
    {
        // Each bounce phase lasts 0.08 s divided by the speed factor: step 0 gives 0.08 s, and
        // step 5 gives 0.08 / 2 = 0.04 s.
        StartCoroutine(_BlockJump(0.08f /(1f + InfiniteRun.Instance.GetSpeedStep() * 0.2f)));
    }

    /// <summary>
    /// Plays three decaying bounces on local Y, keeping X live. It rises from 1 to 4 and falls back
    /// with each half lasting timer, then to 1.75 and back at half that time, then to 1.3 and back
    /// at a quarter. In total it lasts 3.5 × timer, about 0.28 s at 0.08. Mathf.Lerp clamps t, so a
    /// frame that overshoots 1 lands exactly on the target.
    /// </summary>
    IEnumerator _BlockJump(float timer)
    {
        Vector3 pos = Vector3.zero;
        // A non-positive timer skips the animation, which also avoids dividing by zero, and goes
        // straight to the snap below.
        if (timer > 0f)
        {
            float t = 0f;

            while (t < 1f)
            {
                t += Time.deltaTime / timer;

                pos.x = transform.localPosition.x;
                pos.y = Mathf.Lerp(blockJumpMin, blockJumpMax, t);
                transform.SetLocalPosition(pos);

                yield return null;
            }

            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;

                pos.x = transform.localPosition.x;
                pos.y = Mathf.Lerp(blockJumpMax, blockJumpMin, t);
                transform.SetLocalPosition(pos);

                yield return null;
            }

            float delta = blockJumpMax - blockJumpMin;
            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer * 2f;

                pos.x = transform.localPosition.x;
                pos.y = Mathf.Lerp(blockJumpMin, blockJumpMin + delta/4f, t);
                transform.SetLocalPosition(pos);

                yield return null;
            }

            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer * 2f;

                pos.x = transform.localPosition.x;
                pos.y = Mathf.Lerp(blockJumpMin + delta / 4f, blockJumpMin, t);
                transform.SetLocalPosition(pos);

                yield return null;
            }

            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer * 4f;

                pos.x = transform.localPosition.x;
                pos.y = Mathf.Lerp(blockJumpMin, blockJumpMin + delta / 10f, t);
                transform.SetLocalPosition(pos);

                yield return null;
            }

            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer * 4f;

                pos.x = transform.localPosition.x;
                pos.y = Mathf.Lerp(blockJumpMin + delta / 10f, blockJumpMin, t);
                transform.SetLocalPosition(pos);

                yield return null;
            }
        }

        // The final snap leaves Y exactly at blockJumpMin in every case.
        pos.x = transform.localPosition.x;
        pos.y = blockJumpMin;
        transform.SetLocalPosition(pos);
    }

    /// <summary>
    /// The label reads "+" followed by the value, so 3 shows "+3".
    /// </summary>
    public void ShowScore(int value)
    {
        lbScore.text = "+" + value.ToString();

        StartCoroutine(_ShowScore(0.4f));
    }

    /// <summary>
    /// Resets the label to Y = 1, zero scale and full transparency. Over timer it rises to Y = 2
    /// while growing to full size and fading in. Over half that time it drifts to 2.5 while fading
    /// out, and it always ends transparent.
    /// </summary>
    IEnumerator _ShowScore(float timer)
    {
        lbScore.transform.SetLocalPosition(new Vector3(0f, blockJumpMin, 0f));
        lbScore.transform.SetScale(0f);
        Color white = Color.white;
        white.a = 0f;
        lbScore.color = white;

        if (timer > 0f)
        {
            float t = 0f;

            while (t < 1f)
            {
                t += Time.deltaTime / timer;

                lbScore.transform.SetLocalPosition(new Vector3(0f, Mathf.Lerp(blockJumpMin, blockJumpMax - 2f, t), 0f));
                lbScore.transform.SetScale(Mathf.Lerp(0f, 1f, t));
                white.a = Mathf.Lerp(0f, 1f, t);
                lbScore.color = white;

                yield return null;
            }

            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer*2f;

                lbScore.transform.SetLocalPosition(new Vector3(0f, Mathf.Lerp(blockJumpMax - 2f, blockJumpMax - 1.5f, t), 0f));
                white.a = Mathf.Lerp(1f, 0f, t);
                lbScore.color = white;

                yield return null;
            }
        }

        white.a = 0f;
        lbScore.color = white;
    }
}
