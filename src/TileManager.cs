/*
 * A persistent MonoBehaviour that checks the tile cameras each frame. When the screen size or an
 * orthographic size changes it calls back into Tile to recache sprites. It also resets camera
 * rotation and turns each camera's movement into a translation passed to the loaded layer. It
 * caches one instantiated draw set per tile set for the whole run, and runs an animation callback
 * when one is set and animation is on.
 */
using UnityEngine;
using System.Collections.Generic;
using DraleLin;
using QuareVia;

public class TileManager : MonoBehaviour
{
	public delegate void AnimationFunction(float deltaTime);
	public delegate void CameraUpdateFunction();

	SpriteTile.TileCamera[] cams;
	Vector3[] previousPos;
	CameraUpdateFunction cameraUpdateFunction;
	AnimationFunction animationFunction;
	Int2 previousScreenSize;
	bool[] isOrthographic;
	float[] previousOrthoSize;
	bool doAnimation;

	// Static data
	static Dictionary<TileSet, SpriteTile.LayerTile[]> s_drawSets = new Dictionary<TileSet, SpriteTile.LayerTile[]>();

	/// <summary>
	/// A missing sprite leaves a null entry and logs a warning. A set with no sprites returns null
	/// and is not cached, so a later call tries again.
	/// </summary>
	public static SpriteTile.LayerTile[] InstantiateDrawSet(TileSet tileSet)
    {
		if(tileSet == null)
        {
			Debug.LogError("Draw tile set null");
			return(null);
		}
		if(s_drawSets.ContainsKey(tileSet))
        {
			return(s_drawSets[tileSet]);
		}

		SpriteTile.LayerTile[] drawSet = new SpriteTile.LayerTile[tileSet.tileCount];
		int drawCount = 0;
		for(int i=0; i<tileSet.tileCount; ++i)
        {
			TileSet.Tile tile = tileSet.GetTileData(i);
			if(!tile.sprite)
            {
				Debug.LogWarning("Sprite " + i + " is missing");
				continue;
			}
			SpriteTile.LayerTile drawTile = new SpriteTile.LayerTile();
			drawTile.sprite = Instantiate<Sprite>(tile.sprite);
			drawTile.opaque = tile.useNonTransparent;
			drawTile.collider = tile.useCollider;
			drawSet[i] = drawTile;
			drawCount++;
		}
		if(drawCount < 1)
        {
			Debug.LogError("Draw tile set is empty");
			return(null);
		}

		s_drawSets[tileSet] = drawSet;
		return(drawSet);
	}

	void Awake()
    {
		// The first instance survives scene loads; any later instance destroys its own object.
		Object[] objs = FindObjectsOfType(typeof(TileManager));
		if (objs.Length > 1)
        {
			Destroy(this.gameObject);
			return;
        }
		DontDestroyOnLoad(this.gameObject);
		previousScreenSize = new Int2(Screen.width, Screen.height);
	}

	/// <summary>
	/// Stores the callback, then records camera baselines.
	/// </summary>
	public void SetCamera(SpriteTile.TileCamera[] tileCams, CameraUpdateFunction cameraUpdateFunction)
    {
		this.cameraUpdateFunction = cameraUpdateFunction;
		SetCamera(tileCams);
	}

	/// <summary>
	/// Records each camera's position and orthographic state as the baseline. Movement that
	/// happened before this call is never passed on.
	/// </summary>
	public void SetCamera(SpriteTile.TileCamera[] tileCams)
    {
        cams = tileCams;
        previousPos = new Vector3[tileCams.Length];
		isOrthographic = new bool[tileCams.Length];
		previousOrthoSize = new float[tileCams.Length];
		for (int i=0; i<tileCams.Length; ++i)
        {
			previousPos[i] = cams[i].camTransform.position;
			isOrthographic[i] = cams[i].cam.orthographic;
			previousOrthoSize[i] = cams[i].cam.orthographicSize;
		}
	}
    public void SetAnimation(bool animate)
    {
        doAnimation = animate;
    }
    /// <summary>
    /// A camera whose transform is gone ends this frame's pass, animation included. A screen size
    /// change fires the callback only once, because the stored size is updated on the first
    /// camera's check.
    /// </summary>
    void LateUpdate()
    {
		if (cams == null) { return; }
        for (int i=0; i<cams.Length; ++i)
        {
            if (cams[i].camTransform == null)
            {
                return;
            }

			// Changes to screen size require camera refresh
			if(Screen.width != previousScreenSize.x || Screen.height != previousScreenSize.y) {
				previousScreenSize.x = Screen.width;
				previousScreenSize.y = Screen.height;
				if (cameraUpdateFunction != null) { cameraUpdateFunction(); }
			}
			// Same for ortho size
			else if(isOrthographic[i] && cams[i].cam.orthographicSize != previousOrthoSize[i]) {
				previousOrthoSize[i] = cams[i].cam.orthographicSize;
				if (cameraUpdateFunction != null) { cameraUpdateFunction(); }
			}

			// Move map opposite to camera, to give appearance of moving camera while sprites remain untranslated
			cams[i].camTransform.eulerAngles = Vector3.zero;
            if (cams[i].camTransform.position != previousPos[i])
            {
                MoveTileCamera(cams[i].camTransform.position - previousPos[i], i);
                previousPos[i] = cams[i].camTransform.position;
            }
        }
        if (doAnimation && animationFunction != null)
        {
            animationFunction(Time.deltaTime);
        }
    }

	/// <summary>
	/// Pushes any movement since the last recorded position without checking for screen or size
	/// changes; the delta is zero when nothing moved.
	/// </summary>
	public void ForceUpdate()
    {
        if (cams == null) { return; }
        for (int i=0; i<cams.Length; ++i)
        {
            if (cams[i].camTransform == null) { return; }
			MoveTileCamera(cams[i].camTransform.position - previousPos[i], i);
            previousPos[i] = cams[i].camTransform.position;
        }
    }

    private void MoveTileCamera(Vector3 translation, int camNumber)
    {
        // Goes through the static layer, so a level must be loaded.
        SpriteTile.Tile.tileLayer.MoveCamera(camNumber, translation);
    }
}
