/*
 * MonoBehaviour that tints the Spine skeleton on go. Flash applies Color at once; while enabled,
 * Update alternates Color and white every initFrame frames and shortens initFrame by addFrame
 * after each white step. Disabling restores white.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
public class DOMaterialColor : MonoBehaviour
{
	public GameObject go;
  
    private SkeletonAnimation skeletonAnimation;
    private bool isRed;
    private int curFrame=0;

	private void Awake ()
	{

		skeletonAnimation = go.GetComponent<SkeletonAnimation> ();
	}

    public int initFrame=30;
    public int addFrame=5;
	public Color Color;
    public void Flash(){
		skeletonAnimation.Skeleton.SetColor(Color);
    }

    private void OnDisable ()
	{   
        curFrame = 0;
        skeletonAnimation.Skeleton.SetColor(Color.white);
	}

    private void OnEnable()
    {
        isRed = true;
        curFrame = 0;
    }
    private void Update ()
    {
        // initFrame is never restored: with 30 and 5 the toggles come after 30, 30, 25, 25, 20…
        // frames, and the blinking stops for good once it is exactly 0.
        if (initFrame == 0) {
            return;
        }
      curFrame++;
      if (curFrame >= initFrame)
      {
                if (isRed)
                {
                    skeletonAnimation.Skeleton.SetColor(Color);
                    isRed = false;

                }
                else if (!isRed)
                {
                    skeletonAnimation.Skeleton.SetColor(Color.white);
                    isRed = true;
                    initFrame -= addFrame;
                }
                curFrame = 0;
        }
    }
}
