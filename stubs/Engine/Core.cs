// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours and
// transforms. Not the engine; a small replacement so the scripts build and run under dotnet.
// A destroyed object equals null and is false, as in Unity (the "fake null").
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool mDeadA = !a, mDeadB = !b;
			if (mDeadA || mDeadB) return mDeadA && mDeadB;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object
		{
			return EngineHost.Instantiate(original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T mClone = EngineHost.Instantiate(original);
			Transform mTransform = mClone is GameObject ? (mClone as GameObject).transform : (mClone as Component).transform;
			mTransform.position = position;
			mTransform.rotation = rotation;
			return mClone;
		}

		public static void Destroy(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool mRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Transform mTransform = mRect ? new RectTransform() : new Transform();
			mTransform.gameObject = this;
			this.components.Add(mTransform);
			this.transform = mTransform;
			EngineHost.objects.Add(this);
			foreach (Type mType in components)
			{
				if (mType != typeof(RectTransform)) AddComponent(mType);
			}
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
			if (activeInHierarchy) EngineHost.AwakeAll(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component mComponent = (Component)Activator.CreateInstance(type, true);
			mComponent.gameObject = this;
			components.Add(mComponent);
			EngineHost.Added(mComponent);
			return mComponent;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject mObject = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
			mObject.GetComponent<MeshFilter>().sharedMesh = Mesh.Cube();
			mObject.GetComponent<MeshRenderer>().sharedMaterial = new Material();
			return mObject;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform mNode = this;
			foreach (string mName in path.Split('/'))
			{
				Transform mFound = null;
				foreach (Transform mChild in mNode.children)
				{
					if (mChild.name == mName)
					{
						mFound = mChild;
						break;
					}
				}
				if (mFound == null) return null;
				mNode = mFound;
			}
			return mNode;
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 mLocal = Quaternion.Inverse(rotation) * (p - position);
			Vector3 mScale = lossyScale;
			return new Vector3(mLocal.x / mScale.x, mLocal.y / mScale.y, mLocal.z / mScale.z);
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 mPosition = position;
			Quaternion mRotation = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = mPosition;
				rotation = mRotation;
			}
			if (gameObject.activeInHierarchy) EngineHost.AwakeAll(gameObject);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = Vector2.zero;
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
