/*
 * A magnetic bomb counts down its timer, flashing its sprite and playing a sound at gaps that
 * shorten as the timer falls, and explodes when the timer reaches zero. It is removed without
 * exploding if its position enters the disarm rectangle or, while warping to the chute, rises
 * above y 4.5. While above y 0, each physics step zeroes the magnetic strength of chicks within
 * range.
 */
using UnityEngine;
using GarviRio;
using GarviRio.Sprite;

public class Bomb : MagneticObject {

	public bool	exploded = false;

	public Rect  disarmRegion = new Rect(-4f, 3.5f, 1f, 1f);

	private float flashTimer = 0f;
	private int   flashFrames = 0;
	public float timer = 6f;
	public float demagnetiseChickRange = 2f;
	public float pushChicksOffTopStrength = 1.0f;

	// Use this for initialization
	void Start () {
		exploded = false;
		// The first flash comes four seconds after start, not at once.
		flashTimer = 4f;
		flashFrames = 0;

		BaseStart();
	}

	// Update is called once per frame
	void Update()
	{
		if (exploded)
		{
			return;
		}

		timer -= Level.Instance.DeltaTime;
		if (timer <= 0f)
		{
			Explode();
			return;
		}

		if (disarmRegion.Contains(new Vector2(this.transform.position.x, this.transform.position.y)) ||
		    (warpToChute && transform.position.y > 4.5f))
		{
			DestroyMe();
			return;
		}

		if (flashFrames > 0)
		{
			--flashFrames;
			if (flashFrames <= 0)
			{
				GetComponent<WorldSprite>().CreateQuadMesh(SpriteSheet.FindSprite("bomboff"));
			}
		}

		flashTimer -= Level.Instance.DeltaTime;

		if (flashTimer <= 0)
		{
			// The flash sprite stays for two Update calls, then reverts to the off sprite.
			flashFrames = 2;

			// For example, with 3 seconds left the next flash comes 0.4 seconds later.
			if (timer > 8f) flashTimer = 1.9f;
			else if (timer > 4f) flashTimer = 0.9f;
			else if (timer > 2f) flashTimer = 0.4f;
			else  flashTimer = 0.22f;

			GetComponent<WorldSprite>().CreateQuadMesh(SpriteSheet.FindSprite("bombflash"));
			SoundManager.Instance.PlaySound("button");
		}

		BaseUpdate();
	}

	protected override void UpdateWarp()
	{
		Vector2 target = new Vector2(-4f, 6.5f);
		Vector2 dir = target - (Vector2)transform.position;
		dir = dir.normalized;
		// The pull has a fixed strength of 40 toward the target at any distance.
		dir *= 40f;
		
		Microsoft.Xna.Framework.FVector2 force = new Microsoft.Xna.Framework.FVector2(dir.x, dir.y);
		BodyComponent.PhysicsBody.ApplyForce(force);
	}
	
	public void Explode()
	{
		exploded = true;
		CMLevel.Instance.OnBombExploded(this);

		CMLevel.Instance.DoSplat(transform.position,
		                         "explosion", 1f, 0.5f, -0.2f);

		gameObject.SetActive(false);
	}

	protected void FixedUpdate()
    {
		if (transform.position.y > 0)
		{
			foreach (Transform t in CMLevel.Instance.magneticObjects)
			{
				float dist = Vector2.Distance(transform.position,
				                              t.position);
				if (dist < demagnetiseChickRange)
				{
					var chick = t.GetComponent<Chick>();
					if (chick != null)
					{
						chick.magneticStrength = 0f;
					}
				}
			}
		}
    }

	public void DestroyMe()
	{
		CMLevel.Instance.OnObjectRemoved(gameObject);
		SoundManager.Instance.PlaySound("Click_All");
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
