// Stand-in for iTween (a tweening plug-in): MoveBy moves an object by an offset, ScaleTo scales it to a scale, over a time, looping as asked, until Stop.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType { none, loop, pingPong }
	public enum EaseType { linear, easeInOutQuart }

	Vector3 start, offset;
	bool scaling;
	float time, elapsed;
	LoopType loopType;
	Space space;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>
	/// No ease argument is read, so every tween here moves at a steady rate; iTween applies the
	/// "easetype" argument, and without it eases with easeOutExpo.
	/// </summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.offset = new Vector3(Get(args, "x"), Get(args, "y"), Get(args, "z"));
		tween.time = args.ContainsKey("time") ? (float)args["time"] : 1f;
		tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		tween.space = args.ContainsKey("space") ? (Space)args["space"] : Space.World;
		tween.start = target.transform.localPosition;
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.scaling = true;
		tween.start = target.transform.localScale;
		tween.offset = (Vector3)args["scale"] - tween.start;
		tween.time = args.ContainsKey("time") ? (float)args["time"] : 1f;
		tween.loopType = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) Destroy(tween);
	}

	static float Get(Hashtable args, string key)
	{
		return args.ContainsKey(key) ? (float)args[key] : 0f;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = time <= 0f ? 1f : elapsed / time;
		if (loopType == LoopType.pingPong) t = Mathf.PingPong(t, 1f);
		else if (loopType == LoopType.loop) t = t % 1f;
		else t = Mathf.Min(t, 1f);
		if (scaling) transform.localScale = start + offset * t;
		else transform.localPosition = start + (space == Space.Self ? transform.localRotation * offset : offset) * t;
		if (loopType == LoopType.none && elapsed >= time) Destroy(this);
	}
}
