/*
 * Exposes a complex-typed field of the domain model as an SDK element whose child fields,
 * collections and rule sets are read through the state container the field currently holds.
 * ValueContainer fetches that container from the field's state element on each access, using the
 * context's scope, frame and value stack, and all child, rule-set and value members go through it.
 * Dynamic get, set and invoke match names case-insensitively against these children, and invoke
 * can also reach public methods of the bound object's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a complex field in this rule application's domain model.
    /// </summary>
    public class ComplexField : Field
    {
        internal ComplexField(System.Guid containerId, IInfo valueInfo, IElementContext context) : base(containerId, valueInfo, context)
        {

        }

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="SchemaElement">SchemaElement</see>s associated with this complex field.
        /// </summary>
        public override Collection<SchemaChildElement> GetSchemaElements()
        {
            // Each authored child element info of the value container is turned into its state
            // element by the container's GetElement.
            return GetElements<SchemaChildElement>(ValueContainer.ContainerInfo.AuthoredChildElements, info => ValueContainer.GetElement(info));
        }

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="Field">Field</see>s associated with this complex field.
        /// </summary>
        public override Collection<Field> Fields
        {
            get
            {
                return GetElements<Field>(ValueContainer.ContainerInfo.AuthoredFields, info => ValueContainer.GetElement(info));
            }
        }

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="Collection">Collection</see>s associated with this complex field.
        /// </summary>
        public override Collection<Collection> Collections
        {
            get
            {
                return GetElements<Collection>(ValueContainer.ContainerInfo.AuthoredCollections, info => ValueContainer.GetElement(info));
            }
        }

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="RuleSet">RuleSet</see>s associated with this complex field.
        /// </summary>
        public override Collection<RuleSet> RuleSets
        {
            get
            {
                var ruleSets = new List<Tuple<StateContainer, IValueInfo>>();

                // Rule sets declared on the field's own value container are listed first, each
                // paired with that container so GetElement is later called on the right owner.
                ruleSets.AddRange(ValueContainer.ContainerInfo.RuleSets.Cast<IValueInfo>().Select((info) => Tuple.Create(ValueContainer, info)));

                // Single and the cast require exactly one parent context, and it must be a
                // FieldContext; anything else throws here.
                FieldContext fieldContext = (FieldContext)ValueContainer.GetParentContexts().Single();

                // With no context container only the value container's own rule sets are returned.
                if (fieldContext.ContextContainer != null)
                {
                    var contextContainer = fieldContext.ContextContainer;
                    ruleSets.AddRange(contextContainer.ContainerInfo.RuleSets.Cast<IValueInfo>().Select(info => Tuple.Create(contextContainer, info)));
                }

                // Names are compared after ToLowerInvariant, so "Validate" and "validate" count as
                // the same rule set name.
                return GetElements<Tuple<StateContainer, IValueInfo>, RuleSet>(ruleSets, (tuple, name) => tuple.Item2.Name.ToLowerInvariant() == name.ToLowerInvariant(), (tuple) => tuple.Item1.GetElement(tuple.Item2));
            }
        }

        internal override Element GetChildElement(string name)
        {
            // Lookup order is schema elements, then rule sets, then classifications by
            // DisplayName, so a schema element hides a rule set of the same name; null is returned
            // when nothing matches.
            Element child = GetSchemaElements().FirstOrDefault((f) => f.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if (child != null)
                return child;

            child = RuleSets.FirstOrDefault((r) => r.Name.ToLowerInvariant() == name.ToLowerInvariant());
            if (child != null)
                return child;

            return Classifications.FirstOrDefault((c) => c.DisplayName.ToLowerInvariant() == name.ToLowerInvariant());
        }

        /// <summary>
        /// Recomputed on every access with no caching here, so callers always see the container
        /// bound in the current scope and frame.
        /// </summary>
        internal StateContainer ValueContainer => ((ContainerElement)StateElement).GetTypedValue(Context.Scope, Context.FrameId, Context.ValueStack);
        
        /// <summary>
        /// The key follows the currently bound container's id rather than the field's own id.
        /// </summary>
        internal override string ContextPropertiesKey { get { return ValueContainer.ContainerId.ToString(); } }

        /// <summary>
        /// Returns the DataType of this complex field.
        /// </summary>
        public override DataType DataType => DataType.Complex;
        
        /// <summary>
        /// Gets the value of the this complex field.
        /// </summary>
        public override ElementValue Value
        {
            get
            {
                // The checks sit inside the delegate, so they run when the value is read, not when
                // the ElementValue is created.
                return ElementValue.ForBoundValue(() =>
                {
                    if (!IsConnectedToSession)
                    {
                        throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "complex field");
                    }

                    if (IsFromSDK && !IsIdle)
                    {
                        throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
                    }

                    var boundValue = ValueContainer.BoundValue;
                    // A missing bound value yields null rather than an exception.
                    return boundValue == null ? null : boundValue.Value;
                });
            }
            // Setting the complex field as a whole always fails; child fields are set
            // individually, as TrySetMember does.
            set { throw IntegrationExceptionFactory.SDKCannotSetValueOfComplexField(); }
        }

        internal override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // With no bound object, reflection is skipped and the base binder handles the call.
            var complex = Value.ToObject();
            if (complex != null)
            {
                // Only a single method matching both the name and the argument count is invoked;
                // otherwise the call falls back to the base binder.
                var candidates = complex.GetType().GetMethods().Where(m => m.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant() && m.GetParameters().Length == args.Length).ToList();
                // Overloads are told apart only by parameter count: if the type has Calc(int, int)
                // and Calc(string, string), a two-argument "calc" call finds two candidates and
                // falls through to the base binder.
                MethodInfo method = candidates.Count == 1 ? candidates[0] : null;
                if (method != null)
                {
                    result = method.Invoke(complex, args);
                    return true;                    
                }
            }
            return base.TryInvokeMember(binder, args, out result);
        }

        internal override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // All three lookups run before any result is checked, and SingleOrDefault throws when
            // two members differ only by case, even if a field alone would have matched.
            var field = Fields.SingleOrDefault(f => f.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());
            var collection = Collections.SingleOrDefault(c => c.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());
            var ruleSet = RuleSets.SingleOrDefault(r => r.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());

            // Precedence is field, then collection, then rule set.
            if (field != null)
            {
                result = field;
                return true;
            }
            if (collection != null)
            {
                result = collection;
                return true;
            }
            if (ruleSet != null)
            {
                result = ruleSet;
                return true;
            }

            return base.TryGetMember(binder, out result);
        }
        
        internal override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Field field = Fields.SingleOrDefault(f => f.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());
            // Only fields can be assigned; an incoming ElementValue is used as is, and any other
            // value is wrapped through ElementValue.Create.
            if (field != null)
            {
                field.Value = value is ElementValue ? (ElementValue)value : ElementValue.Create(value);
                return true;
            }
            return base.TrySetMember(binder, value);
        }
        
        /// <summary>
        /// Returns a <see cref="System.String">String</see> representation of the <see cref="ElementId">ElementId</see> associated with this complex field.
        /// </summary>
        /// <returns>The <see cref="ElementId">ElementId</see> associated with this complex field</returns>
        public override string ToString()
        {
            return ElementId;
        }
    }    
}
