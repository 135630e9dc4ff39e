/*
 * Returns passing track objects to their pools when they enter this trigger. Each tag maps to one
 * component type and one list in InfiniteRun; the component is removed from that list and
 * recycled. A tagged object without the matching component is left alone, and other tags are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class Collector : MonoBehaviour
{
    /// <summary>
    /// The component must be on the entering collider's own object, not on its parent.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "ColorGate")
        {
            ColorGate cg = other.GetComponent<ColorGate>();
            if (cg)
            {
                InfiniteRun.Instance.allColorGates.Remove(cg);
                cg.Recycle();
            }
        }
        else if (other.tag == "ColorTrap")
        {
            ColorBallTrap cbt = other.GetComponent<ColorBallTrap>();
            if (cbt)
            {
                InfiniteRun.Instance.allColorTraps.Remove(cbt);
                cbt.Recycle();
            }
        }
        else if (other.tag == "StaticBall")
        {
            StaticBall sb = other.GetComponent<StaticBall>();
            if (sb)
            {
                InfiniteRun.Instance.allStaticBallTraps.Remove(sb);
                sb.Recycle();
            }
        }
        else if (other.tag == "MoveBall")
        {
            MoveBall mb = other.GetComponent<MoveBall>();
            if (mb)
            {
                InfiniteRun.Instance.allMoveBallTraps.Remove(mb);
                mb.Recycle();
            }
        }
        else if (other.tag == "GoldItem")
        {
            GoldItem go = other.GetComponent<GoldItem>();
            if (go)
            {
                InfiniteRun.Instance.allGoldItems.Remove(go);
                go.Recycle();
            }
        }
        else if (other.tag == "MisteryBox")
        {
            MisteryBox mb = other.GetComponent<MisteryBox>();
            if (mb)
            {
                InfiniteRun.Instance.allMisteryBoxs.Remove(mb);
                mb.Recycle();
            }
        }
        else if (other.tag == "BallExplore")
        {
            BallExplore be = other.GetComponent<BallExplore>();
            if (be)
            {
                InfiniteRun.Instance.allBallExplores.Remove(be);
                be.Recycle();
            }
        }
    }
}
