/*
 * Pulses a set of UI images while Enabled is true, either fading their alpha or scaling them
 * around the sizes captured in Start. Turning it off restores full alpha or the original sizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITween : MonoBehaviour {
	public enum Type
	{
		alpha,
		size,
	}

	public Type type;

	public Image[] sprites;
	Vector2[] originalSizes;



	/// <summary>
	/// Changed through Enabled, which restores the images when switched off.
	/// </summary>
	bool _enabled;

	public bool Enabled
	{
		get { return _enabled; }
		set { 
			if(_enabled != value)
			{
				switch (type) 
				{
				case Type.alpha:
					if(value == false)
					{
						alpha = 1.0f;
						foreach(Image sp in sprites)
						{
							Color col = sp.color;
							col.a = 1;
							sp.color = col;
						}
					}
					break;
				case Type.size:
					if(value == false)
					{
						for(int i = 0; i < sprites.Length; i++)
						{
							sprites[i].rectTransform.sizeDelta = originalSizes[i];
						}
					}
					break;
				}
				_enabled = value;
			}
		}
	}



	float alpha;
	public float speed;


	void Start()
	{
		if(type == Type.size)
		{
			originalSizes = new Vector2[sprites.Length];
			for(int i = 0; i < sprites.Length; i++)
			{
				originalSizes[i] = sprites[i].rectTransform.sizeDelta;
			}
		}
	}



	void FixedUpdate () 
	{
		if (_enabled == true)
		{
			alpha += Time.fixedDeltaTime * speed;
			// alpha climbs by speed per second and wraps from above 1 to near -1, so its absolute
			// value forms a triangle wave: 1 down to 0 and back to 1.
			if (alpha > 1.0f)
				alpha -= 2.0f;

			float a = Mathf.Clamp01 (Mathf.Abs (alpha));
			switch (type) 
			{

			case Type.alpha:
				foreach(Image sp in sprites)
				{
					Color col = sp.color;
					col.a = a;
					sp.color = col;
				}
				break;

			case Type.size:
				// An a of 1 gives 0.75 of the original size; an a of 0 gives 1.25.
				float k = 1.25f - a * 0.5f;

				for(int i = 0; i < sprites.Length; i++)
				{
					sprites[i].rectTransform.sizeDelta = originalSizes[i] * k;
				}
				break;
			}
		}
	}
}
