// Stand-in for the Unity engine (UnityEngine): JsonUtility (public and [SerializeField] fields only, via Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Fields only (no properties); engine object references are never read or written.
		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				var list = new List<MemberInfo>();
				// Base class fields first.
				for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				{
					var own = new List<MemberInfo>();
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !RefersToObject(f.FieldType))
							own.Add(f);
					list.InsertRange(0, own);
				}
				return list;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				return p;
			}

			static bool RefersToObject(Type t)
			{
				if (t.IsArray) t = t.GetElementType();
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
				return typeof(Object).IsAssignableFrom(t);
			}
		}

		static readonly FieldResolver resolver = new FieldResolver();

		static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings
		{
			ContractResolver = resolver,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Converters = { new StringEnumConverter { AllowIntegerValues = true } },
		};

		/// <summary>
		/// Enum fields accept their names as well as numbers here, through the StringEnumConverter,
		/// while Unity's JsonUtility writes enums as integers.
		/// </summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, readSettings); }
	}
}
