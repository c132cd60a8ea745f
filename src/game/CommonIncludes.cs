/*
 * Static helpers shared across the game. They find objects in the scene by a slash-separated path,
 * switch renderers on or off, convert colors and directions, and load images from disk into
 * sprites. Two coroutines are also here, one that interpolates a value in unscaled time and one
 * that makes a delayed call. The helpers are independent of each other. The coroutines must be
 * started with StartCoroutine from some MonoBehaviour, and their callbacks use the two delegate
 * types declared at the top.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace game {
public class CommonIncludes : MonoBehaviour {
    public delegate void changeParametr(float value);
    public delegate void procedure();

    public const bool COLLECTION_MODE = true;
    public const bool DEMO_MODE = false;
    public const bool SURVEY_EXIT_MESSAGE = false;

    public const bool GAMEPLAY_CHEATS_ON = true;
    public const bool MAP_CHEATS_ON = true;
    public static int FULL_VERSION_LEVEL_COUNT = 30;
    public static int DEMO_VERSION_LEVEL_COUNT = 14;
    public static int LEVEL_COUNT = 30;
    public static int COLLECTION_LEVEL_COUNT = 31;
    public static int ARTEF_COUNT = 18;
    public static Vector3 NanVector3 = new Vector3(float.NaN, float.NaN, float.NaN);
    /// <summary>
    /// Cached once for DirectionByVector2, which stretches the vertical axis by this factor.
    /// </summary>
    static float sqrt2 = Mathf.Sqrt(2);

    /// <summary>
    /// Each path segment is searched among all descendants of the current match, inactive ones
    /// included and at any depth, and the last match found wins. A missing segment leaves the
    /// search at the previous match. Only the final name check turns that case into null. For
    /// example, "Panel/Button" first finds Panel under the root, then Button under Panel.
    /// </summary>
    public static GameObject getChildGameObject(GameObject fromGameObject, string withName) {
        string[] tree = withName.Split('/');
        GameObject parent = fromGameObject;
        for (int i = 0; i < tree.Length; i++) {
            Transform[] ts = parent.transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in ts) if (t.gameObject.name == tree[i]) parent = t.gameObject;
        }
        if (parent.name == tree[tree.Length - 1]) return parent;
        return null;
    }

    public static void setAllChildVisible(GameObject _obj, bool b) {
        if (_obj.GetComponent<Renderer>()) _obj.GetComponent<Renderer>().enabled = b;
        // The default GetComponentsInChildren overload skips inactive children, so their renderers
        // keep their state.
        Component[] renderers = _obj.GetComponentsInChildren(typeof(Renderer));
        foreach (Renderer childRenderer in renderers) childRenderer.enabled = b;
    }

    public static Color ConvertColor(int r, int g, int b, int a) {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static Quaternion DirectionByVector2(Vector2 vector) {
        // The 2D vector is placed on the XZ plane with y scaled by sqrt2. The rotation then turns
        // Vector2.left, widened to (-1,0,0), toward it. For example, (0,1) becomes (0,0,1.414),
        // which gives a 90 degree turn about +Y.
        var toVector = new Vector3(vector.x, 0, vector.y * sqrt2);
        return Quaternion.FromToRotation(Vector2.left, toVector);
    }

    public static Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f, bool isMinimazed=false) {
        // Load a PNG or JPG image from disk to a Texture2D, assign this texture to a new sprite and return its reference
        Sprite NewSprite = null;
        if (!File.Exists(FilePath)) return null;
        byte[] PngBytes = System.IO.File.ReadAllBytes(FilePath);
        // The 4x4 size is replaced by LoadImage. The last argument is the constructor's
        // mipmap-chain flag. The sprite pivot is the bottom-left corner.
        Texture2D m_texture = new Texture2D(4, 4, TextureFormat.DXT1, isMinimazed);
        if (!m_texture.LoadImage(PngBytes)) {
            return null;
        }

        if (m_texture) {
            NewSprite = Sprite.Create(m_texture, new Rect(0, 0, m_texture.width, m_texture.height), new Vector2(0, 0), PixelsPerUnit);
            return NewSprite;
        }
        return null;
    }

    private Texture2D LoadTexture(string FilePath) {
        if (File.Exists(FilePath)) {
            Texture2D Tex2D;
            byte[] FileData;

            FileData = File.ReadAllBytes(FilePath);
            Tex2D = new Texture2D(2, 2);

            if (Tex2D.LoadImage(FileData)) {
                return Tex2D;
            }
        }
        return null;
    }

    public static IEnumerator universalTimeLerp(float startValue, float endValue, float forTime, changeParametr func) {
        // Unscaled time keeps the fade running while Time.timeScale is 0. The step is the frame
        // time as a fraction of forTime, so a 0.5 s fade at 60 fps takes about 30 frames. The
        // final call after the loop makes sure endValue is always delivered exactly.
        for (float t = 0; t < 1; t += Time.unscaledDeltaTime / forTime) {
            func(Mathf.Lerp(startValue, endValue, t));
            yield return null;
        }
        func(endValue);
    }
    public static IEnumerator doAfterSeconds(float waitSecond,procedure proc) {
        // A wait of at least half of float.MaxValue means "never": the coroutine ends without
        // calling proc.
        if (waitSecond >= float.MaxValue / 2) yield break;
        yield return new WaitForSeconds(waitSecond);
        proc();
    }
}
}
