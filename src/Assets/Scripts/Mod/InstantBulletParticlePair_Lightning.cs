using System;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;

[RequireComponent(typeof(LineRenderer))]
public class InstantBulletParticlePair_Lightning : InstantBulletParticlePair
{
	public const int Generations = 4;


	public float Duration = 0.05f;

	private float timer;

	public float ChaosFactor = 0.15f;

	[SerializeField] private LineRenderer lineRenderer;

	[Tooltip("The number of rows in the texture. Used for animation.")]
	[Range(1, 64)]
	public int Rows = 1;

	[Tooltip("The number of columns in the texture. Used for animation.")]
	[Range(1, 64)]
	public int Columns = 1;

	[Tooltip("The animation mode for the lightning")]
	public LightningBoltAnimationMode AnimationMode = LightningBoltAnimationMode.PingPong;

	[NonSerialized]
    [HideInInspector]
	public System.Random RandomGenerator = new System.Random();

	private int startIndex;

	private int segmentsCount;

	private Vector2 size;

	private Vector2[] offsets;

    KeyValuePair<Vector3, Vector3>[] segments = new KeyValuePair<Vector3, Vector3>[31];
    private int animationOffsetIndex;
    int animationPingPongDirection = 1;

    protected override void FireAndHitParticleSystemsStarted()
    {
        lineRenderer.positionCount = 0;
        UpdateFromMaterialChange();
        Trigger();
    }

	/// <summary>
	/// Determine a perpendicular vector to another - does not need to be normalized
	/// The returned vector is a random perpendicular vector, not a specific one
	/// </summary>
	/// <param name="directionNormalized">Normalized direction to get perpendicular vector for</param>
	/// <param name="side">The normalized perpendicular vector</param>
	private void GetPerpendicularVector(ref Vector3 directionNormalized, out Vector3 side)
	{
		if (directionNormalized == Vector3.zero)
		{
			side = Vector3.right;
		}
		else
		{
			float x = directionNormalized.x;
			float y = directionNormalized.y;
			float z = directionNormalized.z;

			float a, b, c;
			float xAbs = Mathf.Abs(x), yAbs = Mathf.Abs(y), zAbs = Mathf.Abs(z);

			// what is the minimum axis, use cross product with that vector to get the perpendicular vector
			if (xAbs >= yAbs && yAbs >= zAbs)
			{
				b = c = 1.0f;
				a = -(y * b + z * c) / x;
			}
			else if (yAbs >= zAbs)
			{
				a = c = 1.0f;
				b = -(x * a + z * c) / y;
			}
			else
			{
				a = b = 1.0f;
				c = -(x * a + y * b) / z;
			}
			side = new Vector3(a, b, c).normalized;
		}
	}

	/// <summary>
	/// Generate the lightning bolt - perform this once per frame
	/// </summary>
	/// <param name="start">Start position</param>
	/// <param name="end">End position</param>
	private void GenerateLightningBolt(Vector3 start, Vector3 end)
	{
		int generations = Generations;

		float startGenerationOffsetAmount = (end - start).magnitude * ChaosFactor;

        segments[segmentsCount++] = new KeyValuePair<Vector3, Vector3>(start, end);

		while (generations-- > 0)
		{
			Vector3 randomVector;

			int previousStartIndex = startIndex;
			startIndex = segmentsCount;
			for (int i = previousStartIndex; i < startIndex; i++)
			{
				start = segments[i].Key;
				end = segments[i].Value;
				Vector3 midPoint = (start + end) * 0.5f;

				RandomVector(ref start, ref end, startGenerationOffsetAmount, out randomVector);
				midPoint += randomVector;

				// two new segments instead of one
				segments[segmentsCount++] = new KeyValuePair<Vector3, Vector3>(start, midPoint);
				segments[segmentsCount++] = new KeyValuePair<Vector3, Vector3>(midPoint, end);
			}

			// halve the distance the lightning can deviate for each generation down
			startGenerationOffsetAmount *= 0.5f;
		}
	}

	/// <summary>
	/// Get a random vector between two points
	/// </summary>
	/// <param name="start">Start position</param>
	/// <param name="end">End position</param>
	/// <param name="offsetAmount">Maximum the random point can deviate from the middle of the two points</param>
	/// <param name="result">Random vector between the two points</param>
	private void RandomVector(ref Vector3 start, ref Vector3 end, float offsetAmount, out Vector3 result)
	{
		// get a normalized vector in the direction of the lightning bolt
		Vector3 fwd = (end - start).normalized;

		// get a vector from the forward vector to a perpendicular vector
		Vector3 up;
		GetPerpendicularVector(ref fwd, out up);

		// rotate the perpendicular around the forward by a random amount - the result is our offset vector
		float distance = ((float)RandomGenerator.NextDouble() + 0.1f) * offsetAmount;
		float radians = ((float)RandomGenerator.NextDouble() * 360.0f);
		result = (Quaternion.AngleAxis(radians, fwd) * up) * distance;
	}

	/// <summary>
	/// Select the offset from the animation mode
	/// </summary>
	private void SelectOffsetFromAnimationMode()
	{
		int animationOffsetIndex;

		float xWidthModifier = Mathf.Sign(size.x);

		if (AnimationMode == LightningBoltAnimationMode.None) // first frame
		{
			lineRenderer.material.mainTextureOffset = offsets[0];
			return;
		}
		else if (AnimationMode == LightningBoltAnimationMode.PingPong)
		{
            animationOffsetIndex = this.animationOffsetIndex;
            this.animationOffsetIndex += animationPingPongDirection;
            if (this.animationOffsetIndex >= offsets.Length)
            {
                this.animationOffsetIndex = offsets.Length - 2;
                animationPingPongDirection = -1;
            }
            else if (this.animationOffsetIndex < 0)
            {
                this.animationOffsetIndex = 1;
                animationPingPongDirection = 1;
			}
		}
		else if (AnimationMode == LightningBoltAnimationMode.Loop)
		{
			animationOffsetIndex = this.animationOffsetIndex++;
			if (this.animationOffsetIndex >= offsets.Length)
			{
				this.animationOffsetIndex = 0;
			}
		}
		else
		{
			animationOffsetIndex = RandomGenerator.Next(0, offsets.Length);
		}
		if (animationOffsetIndex >= 0 && animationOffsetIndex < offsets.Length)
		{
			lineRenderer.material.mainTextureOffset = offsets[animationOffsetIndex];
		}
		else
		{
			lineRenderer.material.mainTextureOffset = offsets[0];
		}
	}

	private void UpdateLineRenderer()
	{
		int pointCount = segmentsCount - startIndex + 1;
        lineRenderer.positionCount = pointCount;
        if (pointCount < 1)
        {
            // nothing to do
            return;
        }

        int index = 0;
        lineRenderer.SetPosition(index++, segments[startIndex].Key);
        for (int i = startIndex; i < segmentsCount; i++)
        {
            lineRenderer.SetPosition(index++, segments[i].Value);
        }
        segmentsCount = 0;

        SelectOffsetFromAnimationMode();
    }

	private void LateUpdate()
	{
        if (hit.gameObject.activeSelf)
        {
            hit.transform.position = hitPos;
            hit.transform.rotation = hitRot;
        }
	}

	private void Update()
	{
		if (timer <= 0.0f)
		{
            if(lineRenderer.positionCount > 0) {
                lineRenderer.positionCount = 0;
            }
            
            if (!hit.gameObject.activeSelf && !fire.gameObject.activeSelf)
            {
                if (autoDestroy)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
		}
		else
		{
			timer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Trigger the lightning bolt. Call this on demand.
	/// </summary>
	public void Trigger()
	{
		timer = Duration;
		startIndex = 0;
		segmentsCount = 0;
		GenerateLightningBolt(fire.transform.position, hit.transform.position);
		UpdateLineRenderer();
	}

	// call this in the editor when changing properties - this is deliberately expensive, it does a complete refresh, do not call continuously in game
	public void UpdateFromMaterialChange()
	{
        size = new Vector2((1.0f / Columns), (1.0f / Rows));
        lineRenderer.material.mainTextureScale = size;
        offsets = new Vector2[Rows * Columns];
        for (int y = 0; y < Rows; y++)
        {
            for (int x = 0; x < Columns; x++)
            {
                offsets[x + (y * Columns)] = new Vector2((float)x / Columns, (float)y / Rows);
            }
        }
    }
}
