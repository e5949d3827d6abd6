using UnityEngine;

namespace SimpleSpritePacker{
[System.Serializable]
public class SPSpriteInfo : System.IComparable<SPSpriteInfo> {

	/// <summary>
	/// The packed sprite's name takes priority over the source's. The name is empty when both are
	/// null.
	/// </summary>
	public string name{
		get{
			if (targetSprite != null)
				return targetSprite.name;
			else if (source != null)
				return source.name;

			return string.Empty;
		}
	}

	public Object source;
	public Sprite targetSprite;

	public Vector2 sizeForComparison{
		get{
			//visuals are by definition rightside up.
			//no need for special logic related to rotation, padding or trimming
			//comparing source texture info is enough

			if (source != null) {
				if (source is Texture2D)
					return new Vector2((source as Texture2D).width, (source as Texture2D).height);
				else if (source is Sprite)
					return (source as Sprite).rect.size;
			} else if (targetSprite != null) {
				return targetSprite.rect.size;
			}

			// Zero when the source is neither a Texture2D nor a Sprite, or when both fields are
			// null.
			return Vector2.zero;
		}
	}

	public int CompareTo (SPSpriteInfo other)
	{
		// Orders by name using culture-sensitive comparison. other must not be null.
		return name.CompareTo (other.name);
	}
}
}
