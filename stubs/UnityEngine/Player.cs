// Stand-in for Unity's player loop, driven by the host: the scene's objects, the MonoBehaviour life cycle (Awake,
// OnEnable/OnDisable, Start, Update, LateUpdate), coroutines, the main thread's SynchronizationContext and
// end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Runs a scene for the host, frame by frame: LoadScene marks the old objects destroyed and
	/// builds and wakes the new ones, then each Frame calls Start, Update, due coroutines, posted
	/// callbacks, LateUpdate, end-of-frame coroutines and queued destroys, in that order.
	/// </summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waiting;
		internal float resume_time;
		internal int frame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class Player
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroy_queue = new List<Object>();
		static bool holding;
		static int frame_count;
		static MainThreadContext context = new MainThreadContext();

		// The scene's root objects.
		public static IEnumerable<GameObject> Roots
		{
			get
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && !go.is_asset && ReferenceEquals(go.transform.parent, null)) yield return go;
				}
			}
		}

		// Ends the scene that runs, builds the next one and wakes it, as Unity loads a scene.
		public static void LoadScene(Action build)
		{
			// The old scene's objects are only marked destroyed, with no OnDisable or OnDestroy
			// call, unlike Unity, which sends both when a scene unloads.
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			destroy_queue.Clear();
			context = new MainThreadContext();
			SynchronizationContext.SetSynchronizationContext(context);
			LostPolygon.uLiveWallpaper.LiveWallpaper.ClearHandlers();
			Resources.Clear();
			Time.Reset();
			QualitySettings.antiAliasing = 0;
			QualitySettings.masterTextureLimit = 0;
			PlayerPrefs.Read();

			holding = true;
			try
			{
				build();
			}
			finally
			{
				holding = false;
			}
			foreach (GameObject go in objects.ToArray())
			{
				if (ReferenceEquals(go.transform.parent, null)) UpdateActivation(go);
			}
		}

		// One frame of 1/30 s.
		public static void Frame()
		{
			SynchronizationContext.SetSynchronizationContext(context);
			frame_count++;
			Time.Advance();

			foreach (MonoBehaviour mb in Running())
			{
				if (mb.started || !Runs(mb)) continue;
				mb.started = true;
				Call(mb, "Start");
			}
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.started && Runs(mb)) Call(mb, "Update");
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				// A coroutine that yields anything but null, WaitForSeconds or WaitForEndOfFrame
				// is never resumed here, unlike Unity, which waits on a yielded Coroutine until it
				// ends and treats other unknown objects as a one-frame wait.
				bool next_frame = co.waiting == null && co.frame < frame_count;
				bool time_up = co.waiting is WaitForSeconds && Time.time >= co.resume_time;
				if (!co.done && (next_frame || time_up)) Step(co);
			}
			context.RunPosts();
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && co.waiting is WaitForEndOfFrame) Step(co);
			}
			coroutines.RemoveAll(co => co.done);
			DestroyQueued();
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void Post(Action action)
		{
			context.Post(state => action(), null);
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeInHierarchy) list.AddRange(go.GetComponents<MonoBehaviour>());
			}
			return list;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.is_enabled && mb.gameObject.activeInHierarchy;
		}

		// Brings the life cycle of the object and its children up to date with their active and enabled state.
		internal static void UpdateActivation(GameObject root)
		{
			if (holding || root.destroyed) return;
			bool active = root.activeInHierarchy;
			foreach (Component c in root.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active && !mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake");
				}
				if (active && mb.is_enabled && !mb.on_enabled && !mb.destroyed)
				{
					mb.on_enabled = true;
					Call(mb, "OnEnable");
				}
				else if ((!active || !mb.is_enabled) && mb.on_enabled)
				{
					mb.on_enabled = false;
					Call(mb, "OnDisable");
				}
				if (!active) StopCoroutines(mb);
			}
			foreach (Transform child in root.transform.children.ToArray()) UpdateActivation(child.gameObject);
		}

		static void DestroyQueued()
		{
			Object[] queued = destroy_queue.ToArray();
			destroy_queue.Clear();
			// No OnDestroy is called for destroyed objects or components in this stub, unlike
			// Unity, which calls it on each destroyed behaviour that had awoken.
			foreach (Object o in queued)
			{
				if (o.destroyed) continue;
				GameObject go = o as GameObject;
				Component c = o as Component;
				if (go != null)
				{
					go.active_self = false;
					UpdateActivation(go);
					if (!ReferenceEquals(go.transform.parent, null)) go.transform.parent.children.Remove(go.transform);
					MarkDestroyed(go);
				}
				else if (c != null)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.on_enabled)
					{
						mb.on_enabled = false;
						Call(mb, "OnDisable");
					}
					if (mb != null) StopCoroutines(mb);
					c.gameObject.components.Remove(c);
					c.destroyed = true;
				}
				else
				{
					o.destroyed = true;
				}
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
			}
			foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == (object)owner) co.done = true;
			}
		}

		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			co.waiting = co.routine.Current;
			co.frame = frame_count;
			WaitForSeconds wait = co.waiting as WaitForSeconds;
			if (wait != null) co.resume_time = Time.time + wait.seconds;
		}

		static void Call(MonoBehaviour mb, string method)
		{
			MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) Invoke(mb, m);
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m)
		{
			try
			{
				IEnumerator routine = m.Invoke(mb, null) as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		// As Unity's console: the exception is printed and the frame goes on.
		internal static void Report(Exception e)
		{
			string[] stack = (e.StackTrace ?? "").Split('\n');
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + stack[0].Trim());
		}

		// The main thread's context: posts run in the next frame; a frame waits for started operations to post first.
		sealed class MainThreadContext : SynchronizationContext
		{
			readonly Queue<KeyValuePair<SendOrPostCallback, object>> posts = new Queue<KeyValuePair<SendOrPostCallback, object>>();
			int operations;

			public override void Post(SendOrPostCallback d, object state)
			{
				lock (posts)
				{
					posts.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
				}
			}

			public override void OperationStarted()
			{
				lock (posts) operations++;
			}

			public override void OperationCompleted()
			{
				lock (posts)
				{
					operations--;
					Monitor.PulseAll(posts);
				}
			}

			internal void RunPosts()
			{
				KeyValuePair<SendOrPostCallback, object>[] due;
				lock (posts)
				{
					while (operations > 0 && Monitor.Wait(posts, 10000)) { }
					due = posts.ToArray();
					posts.Clear();
				}
				foreach (KeyValuePair<SendOrPostCallback, object> post in due)
				{
					try
					{
						post.Key(post.Value);
					}
					catch (Exception e)
					{
						Report(e);
					}
				}
			}
		}
	}
}
