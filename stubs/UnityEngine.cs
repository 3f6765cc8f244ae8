// Stand-in for the Unity engine, which is not rebuilt here: only the members that the menu calls.
// AddComponent plays what loading the scene does: serialized references get blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute
	{
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type Type { get; }

		public RequireComponent(Type type)
		{
			Type = type;
		}
	}

	public class GameObject
	{
		private const BindingFlags k_Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private readonly List<Component> m_Components = new List<Component>();

		public string name;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			SendMessage(value ? "OnEnable" : "OnDisable");
		}

		public T GetComponent<T>() where T : Component => m_Components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public void SendMessage(string methodName)
		{
			foreach (var component in m_Components.ToList())
				Send(component, methodName);
		}

		private static void Send(Component component, string methodName)
		{
			var type = component.GetType();
			while (type != null && type.GetMethod(methodName, k_Members) == null)
				type = type.BaseType;
			type?.GetMethod(methodName, k_Members).Invoke(component, null);
		}

		private Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!m_Components.Any(required.Type.IsInstanceOfType)) AddComponent(required.Type);
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			m_Components.Add(component);
			for (var t = type; t != null; t = t.BaseType)
				foreach (var field in t.GetFields(k_Members))
					if (field.IsDefined(typeof(SerializeField)) && field.GetValue(component) == null)
						field.SetValue(component, Placeholder(field.FieldType, field.Name));
			// Here Awake runs even on an object that is not active, such as each placeholder.
			// Unity waits until the object is first activated.
			Send(component, "Awake");
			if (activeSelf) Send(component, "OnEnable");
			return component;
		}

		private static object Placeholder(Type type, string name)
		{
			if (type == typeof(Sprite)) return new Sprite { name = name };
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
			var placeholder = new GameObject(name);
			placeholder.SetActive(false);
			return type == typeof(GameObject) ? placeholder : placeholder.AddComponent(type);
		}
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		/// <summary>
		/// This only searches the object itself, unlike Unity, which also searches the object's
		/// children.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
	}

	public class RectTransform : Component
	{
		public Quaternion localRotation { get; set; }
	}

	public class Sprite
	{
		public string name;
	}

	public struct Vector3
	{
		public float x, y, z;
	}

	public struct Quaternion
	{
		public static Quaternion identity => default;

		public Vector3 eulerAngles { get; private set; }

		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3 { x = Wrap(x), y = Wrap(y), z = Wrap(z) } };

		private static float Wrap(float angle) => (angle % 360f + 360f) % 360f;
	}

	public static class Time
	{
		/// <summary>
		/// This is a field that callers set, unlike Unity, where the engine updates it each frame
		/// and scripts can only read it.
		/// </summary>
		public static float deltaTime;
	}

	public static class Random
	{
		private static readonly System.Random s_Random = new System.Random();

		public static int Range(int min, int max) => s_Random.Next(min, max);
	}

	public static class Debug
	{
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
	}

	public class InputField : MonoBehaviour
	{
		public enum ContentType
		{
			Standard,
			Password
		}

		public string text;
		public ContentType contentType;
	}
}
