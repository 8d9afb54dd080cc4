using System;
using IxbeLix.Repository.Templates.Categories;

namespace IxbeLix.Repository.Templates
{
	/// <summary>
	/// The standard template categories, arranged as a tree: a category gives access to the
	/// categories below it, e.g. TemplateCategories.Primitive.String.StringValue.StringDesigner. Each
	/// category is named by its constant in <see cref="TemplateLiterals.CategoryNames"/> and converts
	/// to that name where a category name is expected.
	/// </summary>
	public static class TemplateCategories
	{
		/// <summary>
		/// Base class of the standard categories.
		/// </summary>
		[Serializable]
		public abstract class TemplateCategoryNode : TemplateCategory
		{
			/// <summary>
			/// Each node takes its name from a TemplateLiterals.CategoryNames constant. Changing
			/// that constant changes the name every user of the node receives.
			/// </summary>
			protected TemplateCategoryNode(string name) : base(name) { }

			/// <summary>
			/// A null category converts to a null name instead of throwing. The operator is on the
			/// base class, so every node in the tree converts, whatever its concrete type.
			/// </summary>
			public static implicit operator string(TemplateCategoryNode category)
			{
				return category?.Name;
			}
		}

		/// <summary>
		/// The Primitive categories.
		/// </summary>
		public static class Primitive
		{
			/// <summary>
			/// These fields are created once, in the order written, when Primitive is first used.
			/// Each constructor builds its own children at the same time, so a whole branch exists
			/// before any of its fields is read.
			/// </summary>
			public static readonly StringCategory String = new StringCategory();

			public static readonly IntegerCategory Integer = new IntegerCategory();

			public static readonly DecimalCategory Decimal = new DecimalCategory();

			public static readonly DateCategory Date = new DateCategory();

			public static readonly DateTimeCategory DateTime = new DateTimeCategory();

			public static readonly BooleanCategory Boolean = new BooleanCategory();

			public static readonly MultiSelectStringCategory MultiSelectString = new MultiSelectStringCategory();

			public static readonly MultiSelectIntegerCategory MultiSelectInteger = new MultiSelectIntegerCategory();

			public static readonly MultiSelectDecimalCategory MultiSelectDecimal = new MultiSelectDecimalCategory();

			public static readonly MultiSelectDateTimeCategory MultiSelectDateTime = new MultiSelectDateTimeCategory();

			public static readonly MultiSelectDateCategory MultiSelectDate = new MultiSelectDateCategory();

			public static readonly MultiSelectBooleanCategory MultiSelectBoolean = new MultiSelectBooleanCategory();

			/// <summary>
			/// String, Integer, Decimal, Date, DateTime and Boolean each have three levels: the
			/// type, its Value category, and that Value's Designer category.
			/// </summary>
			public sealed class StringCategory : TemplateCategoryNode
			{
				/// <summary>
				/// The constructors are internal, so code outside this assembly reaches categories
				/// only through this tree and cannot build a second node with the same name.
				/// </summary>
				internal StringCategory() : base(TemplateLiterals.CategoryNames.String) { }

				/// <summary>
				/// Child categories are instance fields reached through the parent, as in
				/// Primitive.String.StringValue. Each exists once because its parent is held in a
				/// static readonly field.
				/// </summary>
				public readonly StringValueCategory StringValue = new StringValueCategory();
			}

			public sealed class StringValueCategory : TemplateCategoryNode
			{
				internal StringValueCategory() : base(TemplateLiterals.CategoryNames.StringValue) { }

				public readonly StringDesignerCategory StringDesigner = new StringDesignerCategory();
			}

			public sealed class StringDesignerCategory : TemplateCategoryNode
			{
				internal StringDesignerCategory() : base(TemplateLiterals.CategoryNames.StringDesigner) { }
			}

			public sealed class IntegerCategory : TemplateCategoryNode
			{
				internal IntegerCategory() : base(TemplateLiterals.CategoryNames.Integer) { }

				public readonly IntegerValueCategory IntegerValue = new IntegerValueCategory();
			}

			public sealed class IntegerValueCategory : TemplateCategoryNode
			{
				internal IntegerValueCategory() : base(TemplateLiterals.CategoryNames.IntegerValue) { }

				public readonly IntegerDesignerCategory IntegerDesigner = new IntegerDesignerCategory();
			}

			public sealed class IntegerDesignerCategory : TemplateCategoryNode
			{
				internal IntegerDesignerCategory() : base(TemplateLiterals.CategoryNames.IntegerDesigner) { }
			}

			public sealed class DecimalCategory : TemplateCategoryNode
			{
				internal DecimalCategory() : base(TemplateLiterals.CategoryNames.Decimal) { }

				public readonly DecimalValueCategory DecimalValue = new DecimalValueCategory();
			}

			public sealed class DecimalValueCategory : TemplateCategoryNode
			{
				internal DecimalValueCategory() : base(TemplateLiterals.CategoryNames.DecimalValue) { }

				public readonly DecimalDesignerCategory DecimalDesigner = new DecimalDesignerCategory();
			}

			public sealed class DecimalDesignerCategory : TemplateCategoryNode
			{
				internal DecimalDesignerCategory() : base(TemplateLiterals.CategoryNames.DecimalDesigner) { }
			}

			public sealed class DateCategory : TemplateCategoryNode
			{
				internal DateCategory() : base(TemplateLiterals.CategoryNames.Date) { }

				public readonly DateValueCategory DateValue = new DateValueCategory();
			}

			public sealed class DateValueCategory : TemplateCategoryNode
			{
				internal DateValueCategory() : base(TemplateLiterals.CategoryNames.DateValue) { }

				public readonly DateDesignerCategory DateDesigner = new DateDesignerCategory();
			}

			public sealed class DateDesignerCategory : TemplateCategoryNode
			{
				internal DateDesignerCategory() : base(TemplateLiterals.CategoryNames.DateDesigner) { }
			}

			public sealed class DateTimeCategory : TemplateCategoryNode
			{
				internal DateTimeCategory() : base(TemplateLiterals.CategoryNames.DateTime) { }

				public readonly DateTimeValueCategory DateTimeValue = new DateTimeValueCategory();
			}

			public sealed class DateTimeValueCategory : TemplateCategoryNode
			{
				internal DateTimeValueCategory() : base(TemplateLiterals.CategoryNames.DateTimeValue) { }

				public readonly DateTimeDesignerCategory DateTimeDesigner = new DateTimeDesignerCategory();
			}

			public sealed class DateTimeDesignerCategory : TemplateCategoryNode
			{
				internal DateTimeDesignerCategory() : base(TemplateLiterals.CategoryNames.DateTimeDesigner) { }
			}

			public sealed class BooleanCategory : TemplateCategoryNode
			{
				internal BooleanCategory() : base(TemplateLiterals.CategoryNames.Boolean) { }

				public readonly BooleanValueCategory BooleanValue = new BooleanValueCategory();
			}

			public sealed class BooleanValueCategory : TemplateCategoryNode
			{
				internal BooleanValueCategory() : base(TemplateLiterals.CategoryNames.BooleanValue) { }

				public readonly BooleanDesignerCategory BooleanDesigner = new BooleanDesignerCategory();
			}

			public sealed class BooleanDesignerCategory : TemplateCategoryNode
			{
				internal BooleanDesignerCategory() : base(TemplateLiterals.CategoryNames.BooleanDesigner) { }
			}

			/// <summary>
			/// The multi-select categories have no children.
			/// </summary>
			public sealed class MultiSelectStringCategory : TemplateCategoryNode
			{
				internal MultiSelectStringCategory() : base(TemplateLiterals.CategoryNames.MultiSelectString) { }
			}

			public sealed class MultiSelectIntegerCategory : TemplateCategoryNode
			{
				internal MultiSelectIntegerCategory() : base(TemplateLiterals.CategoryNames.MultiSelectInteger) { }
			}

			public sealed class MultiSelectDecimalCategory : TemplateCategoryNode
			{
				internal MultiSelectDecimalCategory() : base(TemplateLiterals.CategoryNames.MultiSelectDecimal) { }
			}

			public sealed class MultiSelectDateTimeCategory : TemplateCategoryNode
			{
				internal MultiSelectDateTimeCategory() : base(TemplateLiterals.CategoryNames.MultiSelectDateTime) { }
			}

			public sealed class MultiSelectDateCategory : TemplateCategoryNode
			{
				internal MultiSelectDateCategory() : base(TemplateLiterals.CategoryNames.MultiSelectDate) { }
			}

			public sealed class MultiSelectBooleanCategory : TemplateCategoryNode
			{
				internal MultiSelectBooleanCategory() : base(TemplateLiterals.CategoryNames.MultiSelectBoolean) { }
			}
		}

		/// <summary>
		/// The SchemaElement categories.
		/// </summary>
		public static class SchemaElement
		{
			/// <summary>
			/// Field has two children, ComplexField and AssignableField. Entity and Collection have
			/// none.
			/// </summary>
			public static readonly FieldCategory Field = new FieldCategory();

			public static readonly EntityCategory Entity = new EntityCategory();

			public static readonly CollectionCategory Collection = new CollectionCategory();

			public sealed class FieldCategory : TemplateCategoryNode
			{
				internal FieldCategory() : base(TemplateLiterals.CategoryNames.Field) { }

				/// <summary>
				/// ComplexField has no children. AssignableField groups the field categories by
				/// value type.
				/// </summary>
				public readonly ComplexFieldCategory ComplexField = new ComplexFieldCategory();

				public readonly AssignableFieldCategory AssignableField = new AssignableFieldCategory();
			}

			public sealed class ComplexFieldCategory : TemplateCategoryNode
			{
				internal ComplexFieldCategory() : base(TemplateLiterals.CategoryNames.ComplexField) { }
			}

			public sealed class AssignableFieldCategory : TemplateCategoryNode
			{
				internal AssignableFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableField) { }

				/// <summary>
				/// The six children match the six single-value primitive types above.
				/// </summary>
				public readonly AssignableStringFieldCategory AssignableStringField = new AssignableStringFieldCategory();

				public readonly AssignableIntegerFieldCategory AssignableIntegerField = new AssignableIntegerFieldCategory();

				public readonly AssignableDecimalFieldCategory AssignableDecimalField = new AssignableDecimalFieldCategory();

				public readonly AssignableDateTimeFieldCategory AssignableDateTimeField = new AssignableDateTimeFieldCategory();

				public readonly AssignableDateFieldCategory AssignableDateField = new AssignableDateFieldCategory();

				public readonly AssignableBooleanFieldCategory AssignableBooleanField = new AssignableBooleanFieldCategory();
			}

			public sealed class AssignableStringFieldCategory : TemplateCategoryNode
			{
				internal AssignableStringFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableStringField) { }
			}

			public sealed class AssignableIntegerFieldCategory : TemplateCategoryNode
			{
				internal AssignableIntegerFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableIntegerField) { }
			}

			public sealed class AssignableDecimalFieldCategory : TemplateCategoryNode
			{
				internal AssignableDecimalFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableDecimalField) { }
			}

			public sealed class AssignableDateTimeFieldCategory : TemplateCategoryNode
			{
				internal AssignableDateTimeFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableDateTimeField) { }
			}

			public sealed class AssignableDateFieldCategory : TemplateCategoryNode
			{
				internal AssignableDateFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableDateField) { }
			}

			public sealed class AssignableBooleanFieldCategory : TemplateCategoryNode
			{
				internal AssignableBooleanFieldCategory() : base(TemplateLiterals.CategoryNames.AssignableBooleanField) { }
			}

			public sealed class EntityCategory : TemplateCategoryNode
			{
				internal EntityCategory() : base(TemplateLiterals.CategoryNames.Entity) { }
			}

			public sealed class CollectionCategory : TemplateCategoryNode
			{
				internal CollectionCategory() : base(TemplateLiterals.CategoryNames.Collection) { }
			}
		}

		/// <summary>
		/// The rule set categories.
		/// </summary>
		public static class RuleSet
		{
			/// <summary>
			/// Auto and Explicit have no children.
			/// </summary>
			public static readonly AutoCategory Auto = new AutoCategory();

			public static readonly ExplicitCategory Explicit = new ExplicitCategory();

			public sealed class AutoCategory : TemplateCategoryNode
			{
				internal AutoCategory() : base(TemplateLiterals.CategoryNames.Auto) { }
			}

			public sealed class ExplicitCategory : TemplateCategoryNode
			{
				internal ExplicitCategory() : base(TemplateLiterals.CategoryNames.Explicit) { }
			}
		}

		/// <summary>
		/// The definition name category and the categories below it.
		/// </summary>
		public static readonly DefNameCategory DefName = new DefNameCategory();

		/// <summary>
		/// DefName is a field of TemplateCategories itself, not of a nested static class, so its
		/// chain is TemplateCategories.DefName.RuleName.NotificationName.
		/// </summary>
		public sealed class DefNameCategory : TemplateCategoryNode
		{
			/// <summary>
			/// The name constant here is CategoryNames.DefNameCategory, not a constant called
			/// DefName.
			/// </summary>
			internal DefNameCategory() : base(TemplateLiterals.CategoryNames.DefNameCategory) { }

			public readonly RuleNameCategory RuleName = new RuleNameCategory();
		}

		public sealed class RuleNameCategory : TemplateCategoryNode
		{
			internal RuleNameCategory() : base(TemplateLiterals.CategoryNames.RuleName) { }

			public readonly NotificationNameCategory NotificationName = new NotificationNameCategory();
		}

		public sealed class NotificationNameCategory : TemplateCategoryNode
		{
			internal NotificationNameCategory() : base(TemplateLiterals.CategoryNames.NotificationName) { }
		}

		/// <summary>
		/// The DataElement categories.
		/// </summary>
		public static class DataElement
		{
			/// <summary>
			/// ValueListQuery is the only DataElement category and has no children.
			/// </summary>
			public static readonly ValueListQueryCategory ValueListQuery = new ValueListQueryCategory();

			public sealed class ValueListQueryCategory : TemplateCategoryNode
			{
				internal ValueListQueryCategory() : base(TemplateLiterals.CategoryNames.ValueListQuery) { }
			}
		}
	}
}
