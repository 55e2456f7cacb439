// Stand-in for the game's JSON library (SimpleJson, namespace SimpleJsonLibrary), written from the
// game's calls: the attributes that mark what the DataContract strategy reads and writes.
using System;

namespace SimpleJsonLibrary {

	/// <summary>
	/// Marks a type whose JSON form holds only its [DataMember] members (its base classes' ones
	/// included). A type that derives from a [DataContract] type counts as one too.
	/// AllowMultiple lets both halves of a partial class carry it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = true)]
	public sealed class DataContractAttribute : Attribute {
	}

	/// <summary>
	/// A field or property of any access written under Name, or under the member's own name
	/// when no name is given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class DataMemberAttribute : Attribute {
		public DataMemberAttribute() {
		}

		public DataMemberAttribute(string name) {
			Name = name;
		}

		public string Name { get; set; }
	}

	/// <summary>
	/// Leaves a member out, whether the type is a [DataContract] or a plain one.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class IgnoreDataMemberAttribute : Attribute {
	}
}
