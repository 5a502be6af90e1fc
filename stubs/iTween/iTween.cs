// Stand-in for iTween (a Unity tweening library): moves, scales and rotates an object linearly
// over time after a delay, driven by the frame loop as a component on the object. Not iTween.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum Kind { Move, Scale, ScaleBy, Rotate }

    private Kind kind;
    private Vector3 target;
    private float time;
    private float delay;
    private float elapsed;
    private bool running;
    private Vector3 from;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, Kind.Move, position, time, 0); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args, "position"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.Scale, scale, time, 0); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args, "scale"); }
    public static void ScaleBy(GameObject target, Vector3 amount, float time) { Launch(target, Kind.ScaleBy, amount, time, 0); }
    public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, Kind.ScaleBy, args, "amount"); }
    public static void RotateTo(GameObject target, Vector3 rotation, float time) { Launch(target, Kind.Rotate, rotation, time, 0); }

    private static void Launch(GameObject target, Kind kind, Hashtable args, string key)
    {
        float time = args.ContainsKey("time") ? (float)args["time"] : 1f;
        float delay = args.ContainsKey("delay") ? (float)args["delay"] : 0f;
        Launch(target, kind, (Vector3)args[key], time, delay);
    }

    private static void Launch(GameObject target, Kind kind, Vector3 value, float time, float delay)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.target = value;
        tween.time = time;
        tween.delay = delay;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay - 1e-5f) return;
        if (!running)
        {
            running = true;
            from = kind == Kind.Move ? transform.position : transform.localScale;
            if (kind == Kind.ScaleBy) target = Vector3.Scale(from, target);
        }
        // Progress is linear here; iTween's default ease is easeOutExpo.
        float t = time <= 0 ? 1 : (elapsed - delay) / time;
        bool done = t >= 1 - 1e-5f;
        if (done) t = 1;
        if (kind == Kind.Move) transform.position = Vector3.Lerp(from, target, t);
        else if (kind != Kind.Rotate) transform.localScale = Vector3.Lerp(from, target, t);
        if (!done) return;
        // Rotation is not interpolated: it snaps to the target Euler angles when the tween ends,
        // whereas iTween turns the object over the time.
        if (kind == Kind.Rotate) transform.rotation = Quaternion.Euler(target);
        Destroy(this);
    }
}
