/*
 * Reflection helpers that check their arguments for null and then defer to TypeInfo for subclass,
 * interface and constructor queries.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Jalnerel.General.Types {
	public static class TypeUtils {

		public static bool IsSubclassOf(Type type, Type parentType) {
			if (type == null) {
				throw new ArgumentNullException("type");
			}

			if (parentType == null) {
				throw new ArgumentNullException("parentType");
			}

			// Strict test: a type is not a subclass of itself.
			return type.GetTypeInfo().IsSubclassOf(parentType);
		}

		public static bool Implements(Type type, Type interfaceType) {
			if (type == null) {
				throw new ArgumentNullException("type");
			}

			if (interfaceType == null) {
				throw new ArgumentNullException("interfaceType");
			}
			TypeInfo typeInfo = type.GetTypeInfo();
			TypeInfo interfaceInfo = interfaceType.GetTypeInfo();

			if (!interfaceInfo.IsInterface) {
				throw new InvalidOperationException("Specified interface type is not an interface");
			}

			// IsAssignableFrom also returns true when type is interfaceType itself.
			return interfaceInfo.IsAssignableFrom(typeInfo);
		}

		public static ConstructorInfo[] GetConstructors(Type type) {
			if (type == null) {
				throw new ArgumentNullException("type");
			}
			TypeInfo typeInfo = type.GetTypeInfo();
			// Allows classes and structs other than primitives and enums; interfaces, among
			// others, throw.
			if (!typeInfo.IsClass && !(typeInfo.IsValueType && !typeInfo.IsPrimitive && !typeInfo.IsEnum)) {
				throw new InvalidOperationException("Specified type cannot have constructors");
			}
			// DeclaredConstructors includes non-public and static constructors declared on this
			// type, not inherited ones.
			return typeInfo.DeclaredConstructors.ToArray();
		}
	}
}
