namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Values are ordered None, ByReference, ShallowCopy, DeepCopy (0 to 3), then the two
	/// "WhenMismatchedMemberTypes" modes (4 and 5); they are not flags, because DeepCopy equals
	/// ByReference | ShallowCopy.
	/// </summary>
	public enum CopyMode
	{
		/// <summary>
		/// Nothing is copied.
		/// </summary>
		None=		0x00,

		/// <summary>
		/// The target points to an external reference. This mode is used when a package references 
		/// things in an available library. It's important to understand that ByReference mode is like 
		/// a high-level pointer. The correct library must be available at runtime for the package and 
		/// by extension the Catalog to resolve ByReference targets correctly.
		/// </summary>
		/// <remarks>
		/// <b>Editor Default</b>: By Reference
		/// <br/>
		/// <b>Entities</b>: target can point to entities defined in another rule app
		/// <br/>
		/// <b>Rule Flows</b>: target can point to a rule flow defined in another rule app
		/// <br/>
		/// <b>Rule Sets</b>: target can point to a rule set defined in another rule app
		/// <br/>
		/// <b>Named Values</b>: target can point to a value (field, variable, etc.) defined in another rule app
		/// <br/>
		/// <b>Templates</b>: not applicable
		/// </remarks>
		ByReference=	0x01,

		/// <summary>
		/// The target element (entity, rule set, etc.) is duplicated along with any "owned" objects.
		/// However, any "outside" references are maintained or if an id is used, the target id is maintained.
		/// </summary>
		/// <remarks>
		/// <b>Editor Default</b>: Not supported
		/// <br/>
		/// <b>Entities</b>: the entity children (e.g. fields) are duplicated
		/// <br/>
		/// <b>Rule Flows</b>: entity references are maintained, but rule sets within the rule flow are duplicated
		/// <br/>
		/// <b>Rule Sets</b>: entity references are maintained, but rules within the rule set are duplicated
		/// <br/>
		/// <b>Named Values</b>: the NamedValueDef is duplicated and the rule app is set to null (removed rule app association)
		/// <br/>
		/// <b>Templates</b>: the template value is duplicated
		/// </remarks>
		ShallowCopy=	0x02,

		/// <summary>
		/// The target element (entity, rule set, etc.) is duplicated in its entirety "by value". In addition,
		/// references by id are updated to reference the duplicated element rather than the original value.
		/// </summary>
		/// <remarks>
		/// <b>Editor Default</b>: Copy
		/// <br/>
		/// <b>Entities</b>: the entity tree is duplicated
		/// <br/>
		/// <b>Rule Flows</b>: the rule flow tree is duplicated
		/// <br/>
		/// <b>Rule Sets</b>: the rule set tree is duplicated
		/// <br/>
		/// <b>Named Values</b>: the NamedValueDef is duplicated and the rule app is set to null (removed rule app association)
		/// <br/>
		/// <b>Templates</b>: the template value is duplicated
		/// </remarks>
		DeepCopy=		0x03,

		/// <summary>
		/// Like ShallowCopy, but a collection whose members on both sides share one simple member
		/// type is copied by reference; a complex collection or a mismatch of member types is
		/// copied shallowly.
		/// </summary>
		ShallowCopyWhenMismatchedMemberTypes=	0x04,

		/// <summary>
		/// Like DeepCopy, but a collection whose members on both sides share one simple member
		/// type is copied by reference; a complex collection or a mismatch of member types is
		/// copied shallowly.
		/// </summary>
		DeepCopyWhenMismatchedMemberTypes=	0x05
	}
}
