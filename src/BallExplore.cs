/*
 * Plays a one-shot coloured explosion at a spline point. Init moves the object to the point, tints
 * five particle systems with one gradient and plays them. After four seconds it drops itself from
 * InfiniteRun's explosion list and returns to the pool through Recycle.
 */
using UnityEngine;
using System.Collections;

public class BallExplore : MonoBehaviour
{
    /// <summary>
    /// Supplies the position and rotation used by Init, so it must be set before Init is called.
    /// </summary>
    public CSplinePoint point;

    ParticleSystem exploreEffect;
    ParticleSystem beam;
    ParticleSystem dust;
    ParticleSystem innerRing;
    ParticleSystem growRing;

    ParticleSystem.ColorOverLifetimeModule exploreModule;
    ParticleSystem.ColorOverLifetimeModule beamModule;
    ParticleSystem.ColorOverLifetimeModule dustModule;
    ParticleSystem.ColorOverLifetimeModule innerRingModule;
    ParticleSystem.ColorOverLifetimeModule growRingModule;

    Gradient gradient;

    /// <summary>
    /// The child lookups run only on the first Init; recycled instances reuse the cached modules.
    /// </summary>
    bool isLoaded = false;

    public void Init(Vector3 localPos, Color color)
    {
        transform.position = point.position;
        transform.rotation = point.rotation;

        if (!isLoaded)
        {
            exploreEffect = transform.Find("Explore").gameObject.GetComponent<ParticleSystem>();
            beam = exploreEffect.transform.Find("Beam").gameObject.GetComponent<ParticleSystem>();
            dust = exploreEffect.transform.Find("Dust").gameObject.GetComponent<ParticleSystem>();
            innerRing = exploreEffect.transform.Find("InnerRing").gameObject.GetComponent<ParticleSystem>();
            growRing = exploreEffect.transform.Find("GrowRing").gameObject.GetComponent<ParticleSystem>();

            exploreModule = exploreEffect.colorOverLifetime;
            beamModule = beam.colorOverLifetime;
            dustModule = dust.colorOverLifetime;
            innerRingModule = innerRing.colorOverLifetime;
            growRingModule = growRing.colorOverLifetime;
        }

        // Offsets the burst inside the placed object by the caller's local position.
        exploreEffect.transform.SetLocalPosition(localPos);

        // The burst fades from half alpha to zero in the given colour.
        gradient = new Gradient();
        gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color, 1.0f) },
                            new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
        exploreModule.color = gradient;
        beamModule.color = gradient;
        dustModule.color = gradient;
        innerRingModule.color = gradient;
        growRingModule.color = gradient;

        exploreEffect.Play();
        StartCoroutine(AutoDestroy(4f));
    }

    /// <summary>
    /// Removes itself from the list only if InfiniteRun still exists, then recycles.
    /// </summary>
    IEnumerator AutoDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (InfiniteRun.Instance)
        {
            InfiniteRun.Instance.allBallExplores.Remove(this);
        }

        this.Recycle();
    }
}
