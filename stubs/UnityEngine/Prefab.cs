// Stand-in for Unity's prefab assets: a prefab here is plain JSON written for this stand-in.
// Each object: {"name", "active" (default true), "layer", "pos" and "rot" (local position and euler
// angles as number lists), "components": [{"class": class name, public field: value, ...}],
// "children": [...]}. Field values: numbers, strings, enums by name, arrays, vectors and colours as
// number lists, [Serializable] classes as objects, assets (clips, textures, materials) by name as
// blank placeholders, and "#path" for an object or component inside the same prefab ("#" is the
// root, "#Weapon/VFX" a descendant). Instantiate builds a fresh copy and sends Awake as Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Prefab
	{
		static Dictionary<string, Type> types;

		internal static GameObject Load(string text)
		{
			return Build(JsonDocument.Parse(text).RootElement, false);
		}

		/// <summary>
		/// Unity's Instantiate copies the original's current state. This stub rebuilds the copy
		/// from the prefab's JSON, so fields, positions or children changed on the loaded prefab
		/// object after loading do not reach its copies; only its current name does.
		/// </summary>
		internal static Object Instantiate(Object original, Vector3? position = null, Quaternion? rotation = null)
		{
			GameObject source = original as GameObject;
			if (source == null || source.source == null)
				throw new NotSupportedException("The engine stand-in instantiates prefabs only");
			GameObject copy = Build(source.source.Value, true);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.localPosition = position.Value;
			if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
			Engine.Wake(copy);
			return copy;
		}

		static GameObject Build(JsonElement json, bool inScene)
		{
			var built = new List<KeyValuePair<Component, JsonElement>>();
			GameObject root = Create(json, null, inScene, built);
			root.source = json;
			foreach (var pair in built)
				foreach (JsonProperty p in pair.Value.EnumerateObject())
					if (p.Name != "class") SetMember(pair.Key, p.Name, p.Value, root);
			return root;
		}

		static GameObject Create(JsonElement json, Transform parent, bool inScene, List<KeyValuePair<Component, JsonElement>> built)
		{
			JsonElement v;
			var go = new GameObject(json.GetProperty("name").GetString(), inScene);
			if (json.TryGetProperty("active", out v)) go.activeSelfFlag = v.GetBoolean();
			if (json.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (parent != null) go.transform.SetParent(parent, false);
			if (json.TryGetProperty("pos", out v)) go.transform.localPosition = (Vector3)Value(typeof(Vector3), v, null);
			if (json.TryGetProperty("rot", out v)) go.transform.localRotation = Quaternion.Euler((Vector3)Value(typeof(Vector3), v, null));
			if (json.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					var component = (Component)Activator.CreateInstance(FindType(c.GetProperty("class").GetString()));
					go.Attach(component);
					built.Add(new KeyValuePair<Component, JsonElement>(component, c));
				}
			if (json.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) Create(c, go.transform, inScene, built);
			return go;
		}

		static Type FindType(string name)
		{
			if (types == null)
				types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
					.Where(t => typeof(Component).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false))
					.GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
			Type type;
			if (!types.TryGetValue(name, out type)) throw new InvalidOperationException("Prefab names an unknown component: " + name);
			return type;
		}

		static void SetMember(object target, string name, JsonElement json, GameObject root)
		{
			Type t = target.GetType();
			// Only public fields and writable public properties are set from JSON. Unity's
			// serializer also fills private fields marked SerializeField but never sets
			// properties.
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public);
			if (f != null) { f.SetValue(target, Value(f.FieldType, json, root)); return; }
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p == null || !p.CanWrite) throw new InvalidOperationException("Prefab sets an unknown member: " + t.Name + "." + name);
			p.SetValue(target, Value(p.PropertyType, json, root));
		}

		static object Value(Type type, JsonElement json, GameObject root)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (json.ValueKind == JsonValueKind.String && json.GetString().StartsWith("#") && typeof(Object).IsAssignableFrom(type))
			{
				string path = json.GetString().Substring(1);
				GameObject go = path.Length == 0 ? root : root.transform.FindChild(path).gameObject;
				return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
			}
			if (type == typeof(string)) return json.GetString();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum) return Enum.Parse(type, json.GetString());
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
			if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
			{
				float[] n = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
				if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
				if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
				return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
			}
			if (type.IsArray)
			{
				var items = json.EnumerateArray().ToList();
				Array a = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Value(type.GetElementType(), items[i], root), i);
				return a;
			}
			if (typeof(Object).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.String)
				return Resources.Load(json.GetString(), type);
			object o = Activator.CreateInstance(type);
			foreach (JsonProperty p in json.EnumerateObject()) SetMember(o, p.Name, p.Value, root);
			return o;
		}
	}
}
