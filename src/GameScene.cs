/*
 * Per-scene setup. Awake parents a copy of camAttachment under the main camera and OnDestroy
 * removes it again. MapArea copies a box into the navigation collider, updates the camera follow
 * limits and rebuilds the nav map. The camp methods list roles or name the opposing camp.
 */
using System; 
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class GameScene : MonoBehaviour
{
    public Vector2 defaultPos;
    public Vector2 upPos;
    public Vector2 downPos;
    public Vector2 leftPos;
    public Vector2 rightPos;
    public BoxCollider2D MapArea
    {
        get
        {
            return PolyNav2D.current.GetComponent<BoxCollider2D>();
        }
        set
        {
            var cmBounds = PolyNav2D.current.GetComponent<BoxCollider2D>();
            value = value ?? GetComponent<BoxCollider2D>();
            cmBounds.size = value.size;
            cmBounds.offset = value.offset + (Vector2)value.transform.position;
            // The follow area spans the box's corners: offset (2,1) and size (10,6) give (-3,-2)
            // to (7,4).
            var min = cmBounds.offset - cmBounds.size / 2;
            camFollow.SetFollowArea(min, min + cmBounds.size);
            PolyNav2D.current.GenerateMap();
        }
    }
    private CameraFollow camFollow;
    public GameObject camAttachment;

    private void Awake()
    {
        var camGo = GameObject.FindWithTag("MainCamera");
        if (camAttachment != null)
        {
            var attachment = Instantiate(camAttachment, camGo.transform);
            // Keeping the prefab's name, without Unity's clone suffix, lets OnDestroy find the
            // copy with Find.
            attachment.name = camAttachment.name;
        }
        camFollow = camGo.GetComponent<CameraFollow>();
    }

    void OnDestroy()
    {
        if (camAttachment != null && camFollow != null)
        {
            Destroy(camFollow.transform.Find(camAttachment.name).gameObject);
        }
    }

	public List<Role> GetCampRole(CampType campType)
	{
    	var roleList = new List<Role>();
		// Monsters come from the global PlayMaker array "monsters", skipping empty slots and
		// objects without a Role. PLAYER yields the single player role, and any other camp yields
		// an empty list.
		if (campType == CampType.MONSTER)
		{
			var monsterArray = PlayMakerGlobals.Instance.Variables.GetFsmArray("monsters");        
			if (monsterArray.IsNone)
			{
				return roleList;
			}
			for (int i = 0; i < monsterArray.Length; i++)
			{
				if (monsterArray.Values[i] == null)
				{
					continue;
				}
				var role = (monsterArray.Values[i] as GameObject).GetComponent<Role>();
				if (role != null)
				{
					roleList.Add(role);
				}
			}
		}
		else if(campType == CampType.PLAYER)
		{
			roleList.Add(SceneDataMgr.Player.GetComponent<Role>());
		}

		return roleList;
	}

    public CampType GetOpposingCampType(CampType campType)
    {
        if (campType == CampType.PLAYER || campType == CampType.FRIENDLYARMY)
        {
            return CampType.MONSTER;
        }
        else if (campType == CampType.MONSTER)
        {
            // Monsters oppose a combined flag value; any camp not handled above throws.
            return CampType.PLAYER | CampType.FRIENDLYARMY;
        }
        else
        {
            throw new Exception("Error CampType" + campType);
        }
    }
}
