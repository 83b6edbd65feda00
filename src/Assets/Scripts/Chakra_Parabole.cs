/*
 * After Activate supplies a target, each frame first jitters the object in place for shakeDuration
 * seconds, then carries it along an arched path toward the target for duration seconds while
 * shrinking its scale toward zero, and schedules its destruction. Parabola supplies the arched
 * position from a linear blend plus a vertical bump.
 */
using System.Collections;
using UnityEngine;

public class Chakra_Parabole : MonoBehaviour
{
    private float height = 2.3f;
    private float duration = 0.8f;
    private float shakeDuration = 0.3f;
    private float shakeMagnitude = 0.05f;

    Vector3 endPoint;
    Vector3 startPoint;
    bool isActivated;
    float elapsedTime = 0.0f;
    public void Activate(Vector3 position)
    {
        isActivated = true;
        endPoint = position;
    }

    void Update()
    {
        // startPoint is re-read every frame, so each frame's arc is computed from where the object
        // is now rather than from where it began.
        startPoint = transform.position;

        if (isActivated)
        {
            // Shake phase: the y offset is only ever upward (0 to shakeMagnitude), so the jitter
            // never pushes the object down.
            if (elapsedTime < shakeDuration)
            {
                elapsedTime += Time.deltaTime;

                Vector3 randomOffset = new Vector3(
                    Random.Range(-shakeMagnitude, shakeMagnitude),
                    Random.Range(0f, shakeMagnitude),
                    Random.Range(-shakeMagnitude, shakeMagnitude)
                );

                transform.position = startPoint + randomOffset;
            }
            else if (elapsedTime < shakeDuration + duration)
            {
                elapsedTime += Time.deltaTime;
                // t is already smoothstepped here, and Parabola smoothsteps it again for the
                // horizontal blend.
                float t = Mathf.SmoothStep(0f, 1f, (elapsedTime - shakeDuration) / duration);
                Vector3 currentPos = Parabola(startPoint, endPoint, height, t);

                // Stops the arc from dipping below the target's height.
                currentPos.y = Mathf.Max(currentPos.y, endPoint.y);
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 2);
                transform.position = currentPos;
            }

            // The delay is the whole shake plus flight time, 0.3 + 0.8 = 1.1 s with these values.
            StartCoroutine(SelfDestructAfterDelay(shakeDuration + duration));
        }
    }

    Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
    {
        t = Mathf.Clamp01(t);

        float easedT = Mathf.Clamp01(Mathf.SmoothStep(0f, 1f, t));

        Vector3 linearInterpolation = Vector3.Lerp(start, end, easedT);

        // The arch is 0 at t = 0 and t = 1 and peaks at t = 0.5: 4 × 2.3 × 0.5 × 0.5 = 2.3, which
        // is exactly height.
        float parabolicOffset = 4f * height * t * (1f - t);
        return new Vector3(linearInterpolation.x, linearInterpolation.y + parabolicOffset, linearInterpolation.z);
    }

    private IEnumerator SelfDestructAfterDelay(float delay)
    {
         yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }

}
