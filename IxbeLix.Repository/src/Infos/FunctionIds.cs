/*
 * Holds fixed GUID identifiers for functions, some inside nested public classes, and builds a
 * reverse map from GUID to field name when the type is first used. The static constructor reflects
 * over every public static Guid field of this class and of its public nested classes, recursively,
 * and stores each field's name. GetFunctionName reads one entry, and GetFunctionNames lists every
 * stored name. Guid(string) accepts braced and unbraced forms in either letter case, so the mixed
 * formatting below does not change the values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Encapsulates the function identifiers that the IxbeLix client will interpret.
    /// There are several sets of constants grouped by requirements of the automation engine's evaluation trace.
    /// Note that these identifiers must not change.
    /// </summary>
    public static class FunctionIds
    {

        // Keep a key value name lookup...for tooling and diagnostics...
        private static Dictionary<Guid, string> _functionNameLookup = null;

        /// <summary>
        /// Fields declared directly in the class body are found by GetFields during the static
        /// constructor, and the lookup records this one under its exact field name,
        /// "RaiseAuthoringErrorFunction".
        /// </summary>
        public static readonly Guid RaiseAuthoringErrorFunction = new Guid("{3B50C34B-3CB1-49FA-AF62-42D83AEAA8B7}");

		/*****
		* Runtime methods
		*
		* These methods are available during Runtime Assembly evaluation.
		*
		*/

		public static readonly Guid IndexOfArrayElementFunction = new Guid("{964368ef-daea-496c-9bfd-7f13f3040a24}");

        /// <summary>
        /// Public nested classes are walked by AppendFunctionNames through GetNestedTypes, so their
        /// GUIDs land in the same flat lookup. The stored names carry no class prefix, so a field
        /// here is listed only by its own name.
        /// </summary>
        public class Execute
        {
            public class Fields
            {
                /// <summary>
                /// GetFunctionName returns "ExecuteCalculatedFieldFunction" for this GUID, not
                /// "Execute.Fields.ExecuteCalculatedFieldFunction".
                /// </summary>
                public static readonly Guid ExecuteCalculatedFieldFunction = new Guid("{774609F4-BC4F-4DDB-8885-A59628C93B2B}");
            }

            /// <summary>
            /// The recursion reaches Containers from Execute, one level deeper than Execute itself.
            /// </summary>
            public class Containers
            {
                public static readonly Guid WalkContainerFunction = new Guid("{537ca208-ad59-46fc-a895-a63868a0ab19}");
            }
        }

		public static readonly Guid GetContextContainerFunction = new Guid("{326AC9DF-5B3B-4589-9637-952A37EB4788}");
		public static readonly Guid GetOrCreateContainerFunction = new Guid("{6c89aae2-e549-4cea-98aa-75f2031f23e4}");

		// Indexed Collection Accesses
		public static readonly Guid GetCollectionMembersFunction = new Guid("{227fcb98-abd0-4461-97ce-60cac0f2eafd}");

		// Indexed Collection Accesses with Ordering
		public static readonly Guid GetSortedCollectionMembersFunction = new Guid("{71e6a08c-b0d8-48c8-8ac3-7e294792e77b}");

		// Non-Indexed Collection Accesses
		public static readonly Guid GetFilteredCollectionMembersFunction = new Guid("{4806fc4f-6e97-4c26-a69d-12376e350265}");
		public static readonly Guid GetSortedFilteredCollectionMembersFunction = new Guid("{21cfa870-6f17-4c72-b404-edfde951c9c3}");

		public static readonly Guid DictionaryCollectionAccessorFunction = new Guid("{6C81255B-B259-4D53-9A48-715A5D04D90C}");

		/// <summary>
		/// The field name is what the lookup reports, so renaming a field changes the output of
		/// GetFunctionName even though the GUID stays the same.
		/// </summary>
		public static readonly Guid RuleSetFunction = new Guid("{2A934D7D-22E8-41E5-B95E-F403CF362E26}");
		public static readonly Guid WhileRuleFunction = new Guid("{a5617c8c-b342-48f2-9885-21cf12f69c0b}");
		public static readonly Guid OptimizedExclusiveRuleFunction = new Guid("{01104127-128F-4A6D-A5D5-CB05F99A91FF}");
        public static readonly Guid OptimizedExclusiveOtherwiseRulesContainerFunction = new Guid("{0F001AD9-8F49-4EA8-8F1C-ED4C6450F361}");
		public static readonly Guid OptimizedRuleFunction = new Guid("{cf7d5089-1826-4001-860b-09693b086128}");
		public static readonly Guid TemplatedLogicFunction = new Guid("{8d7f4a51-e24e-4062-8e03-277aa711d35f}");

        #region Action Functions
        /// <summary>
        /// The region markers only group the code; every field inside them is registered the same
        /// way as the rest.
        /// </summary>
        public static readonly Guid SetValueActionFunction = new Guid("{2D03480D-EC56-4445-B44F-403DFD03CCF6}");
        public static readonly Guid FireNotificationActionFunction = new Guid("{16664329-624C-42C1-8A7A-CBE1C9B79FB3}");
        public static readonly Guid RetractNotificationActionFunction = new Guid("{923A38BD-35E4-4E2F-9F1F-F66FD40E6DD3}");
        public static readonly Guid SortCollectionActionFunction = new Guid("{3f98429a-a439-4e0f-9855-5ff6d6f9f88a}");
        public static readonly Guid RemoveCollectionMemberActionFunction = new Guid("{66db0299-90fe-4460-ae1d-18b5d170b30f}");
        public static readonly Guid ClearCollectionActionFunction = new Guid("{3231189a-14b8-4619-8cd9-d9435a71577b}");
        public static readonly Guid AddCollectionMemberActionFunction = new Guid("{acba392b-6ebf-4749-9fda-e73f693dd4ab}");
        public static readonly Guid AddCollectionMemberEvalFunction = new Guid("{5e505528-4b18-4b1e-89b2-009a14026161}");
        public static readonly Guid CopyCollectionActionFunction = new Guid("{3b886f7b-6194-449e-bd93-69ff32f3a7e6}");
        public static readonly Guid CopyEntityActionFunction = new Guid("{8cdded20-35d7-4345-b793-f71537f9c234}");
        public static readonly Guid CheckConstraintsActionFunction = new Guid("{B2590216-78E1-4801-B284-3B56BFF70FB7}");
        public static readonly Guid RetractCheckConstraintsActionFunction = new Guid("{0FEF3D9B-65B6-40FE-B011-AF7D7E98AE6F}");
        public static readonly Guid SetFieldInvalidActionFunction = new Guid("{AC57A468-B4D3-4FF0-9607-EE8C299746BC}");
        public static readonly Guid RetractFieldInvalidActionFunction = new Guid("{5347F063-371E-4C5B-83D7-D6E38BC92F75}");
        public static readonly Guid DeclareVariableActionFunction = new Guid("{EBE7D220-EDB8-49E4-BD2D-9B783E2EBCEF}");
        public static readonly Guid RuleSetParameterFunction = new Guid("{4e0da83a-e7c1-4e9f-af7e-ed509f05faf0}");
        public static readonly Guid ExecuteMemberRuleSetActionFunction = new Guid("{76FA0FAC-9186-42C9-83C3-A78E8EC9A238}");
        public static readonly Guid HaltExecutionActionFunction = new Guid("{58940ABC-830B-49E6-902E-82E3B83B2172}");
        public static readonly Guid SetRulesetActivationActionFunction = new Guid("{14edea4a-9331-468e-99fe-bfada6890256}");
        public static readonly Guid SetCategoryActivationActionFunction = new Guid("{f5ad2ec5-445f-4c5f-bb8c-6eabe6179df4}");
        public static readonly Guid TrySetDefaultValueFunction = new Guid("{DDE51667-1F64-43A0-A928-7395F054B245}");
        public static readonly Guid ExecuteRuleSetActionFunction = new Guid("{a7c84ed2-f2a8-4f09-9269-e85142a0ccfa}");
        
        public static readonly Guid ExecuteMethodActionFunction = new Guid("{59a0c7a2-cf92-4691-9cf9-3ce8798ffa65}");
        public static readonly Guid ExecuteJavaScriptFunctionActionFunction = new Guid("{771F3D72-0BDB-47C3-8A91-98408021BD15}");
        public static readonly Guid SendMailActionFunction = new Guid("{95113419-d2e9-4bc6-90f2-0bd5fc6a7e5a}");
        public static readonly Guid ExecuteXPathQueryActionFunction = new Guid("{376F01A5-1044-4296-91BF-E1D9DA3A60D9}");
        public static readonly Guid RefreshExternalValueFunction = new Guid("{8c43511f-8006-42e0-b083-a316e0b5b8b8}");
        public static readonly Guid RefreshAllExternalValuesFunction = new Guid("{25d34bcf-39c1-4356-8b57-282cebfaef4f}");
        /// <summary>
        /// Guid(string) throws FormatException on a malformed string, and these initializers run
        /// during type initialization, so one bad literal anywhere in the class would stop the
        /// whole type from loading.
        /// </summary>
        public static readonly Guid InvokeUdfFunction = new Guid("129544c1-6857-4649-bfa0-12914c06f34d");
        public static readonly Guid ExecuteWebServiceActionFunction = new Guid("8F44D6B4-9D08-40ED-B17E-3C50D9771164");
        public static readonly Guid ExecuteRestServiceActionFunction = new Guid("4475C863-7E5F-470C-87CF-9F5C8A240B8A");
        public static readonly Guid ExecuteRestServiceEvalFunction = new Guid("{B5762D8E-4768-4BD6-B483-1F1D93E0B881}");
        public static readonly Guid ExecuteWorkflowActionFunction = new Guid("DD937C08-B20A-4727-95B8-5C061106AEC6");
        public static readonly Guid RefreshFieldsActionFunction = new Guid("1FFA1301-FCBF-4ACD-89A5-14D850C245D2");
        public static readonly Guid LogicVersionSetFunction = new Guid("{4F3E6428-26DF-48C4-9A7E-B5DE7B75B290}");
        public static readonly Guid MapDataActionFunction = new Guid("{11EA1C24-0CBF-4924-8284-7C42862AB9EB}");
        public static readonly Guid ExecuteSqlQueryActionFunction = new Guid("{c32571a6-ca90-4bdc-ae47-61e3af0e33cd}");
		#endregion

		#region Eval Functions
        /// <summary>
        /// Like every field here these are static readonly, so nothing can reassign them after type
        /// initialization, but they are not compile-time constants and can't be used where a
        /// constant is required, such as switch case labels or attribute arguments.
        /// </summary>
        public static readonly Guid SetValueEvalFunction = new Guid("{c5dd5a03-f88a-4f48-821a-a1931b64afde}");
        public static readonly Guid MethodExpressionEvalFunction = new Guid("{0ccbcf44-811a-4564-abfb-0b7d68908148}");
        public static readonly Guid GetStackValueFunction = new Guid("{19c325c9-3fef-44fe-9639-d8645805c11e}");
        public static readonly Guid ReadObjectFunction = new Guid("{47BB84D1-FCEA-4CF9-B7EF-751DFA659F1E}");
        public static readonly Guid ReadCollectionEvalFunction = new Guid("{ee9358b3-2eff-46ee-a541-ceb8c39c30fb}");
        public static readonly Guid UpdateCollectionEvalFunction = new Guid("{cde68230-b205-4453-af48-698cefe27b14}");
        public static readonly Guid SortCollectionEvalFunction = new Guid("{c5f0b003-3464-4b4d-9959-705a8b35c023}");
        public static readonly Guid CopyCollectionEvalFunction = new Guid("{0C92C73D-0EB5-49CF-8AB5-D13123ABAE6F}");
        public static readonly Guid UsingStackValueEvalFunction = new Guid("{63526319-75fb-49c8-b0c9-84e8d1d04dac}");
        public static readonly Guid CreateContainerEvalFunction = new Guid("{2ffa71c3-1d40-4149-af22-f652e7671cbc}");
        public static readonly Guid ExecuteRuleSetEvalFunction = new Guid("{07a771a7-1580-48f3-8866-0becdb1212eb}");
        public static readonly Guid GetContainerAsValueFunction = new Guid("{7b602cb5-ab5a-4e3a-a500-c6e9b0b8aeee}");
        public static readonly Guid GetFieldValueFunction = new Guid("{CCE18573-DBA5-4D60-B133-42F2B39C2751}");
        public static readonly Guid ReadFieldInvalidEvalFunction = new Guid("{92457039-2FE3-41EB-844D-A63BF67A70E2}");
        public static readonly Guid ReadContainerInvalidEvalFunction = new Guid("{C6048B6E-1AE8-4E06-8817-3CED15CF4781}");
		#endregion

		#region Reference Functions
        public static readonly Guid GetFieldReferenceFunction = new Guid("{A9C4865E-708C-46AC-A655-4A86BE4704EE}");
		/// <summary>
		/// The name stored for this GUID is "GetContainerElementReference", with no "Function"
		/// suffix, because names come straight from the field.
		/// </summary>
		public static readonly Guid GetContainerElementReference = new Guid("{1b8eae2f-d5e5-4242-8a9b-329d97f4d1db}");
		#endregion

		/*****
		* Server Methods
		*
		* Server methods are invoked by the templated logic engine server as it builds new assemblies.
		*
		*/

		// DataContainers
		public static readonly Guid _GetXPathQueryDataContainerFunction = new Guid("e1e607f0-3b8b-49ed-bc03-480da657fdcd");
		/// <summary>
		/// The leading underscore is part of the stored name; the field is still public and static,
		/// so it is registered like the others.
		/// </summary>
		public static readonly Guid _GetTableDataContainerFunction = new Guid("6828e281-f53a-4edc-946a-d2b21cbc012b");
		public static readonly Guid _GetSqlQueryDataContainerFunction = new Guid("64fff584-f60e-454b-be6e-d00e0f2a8242");
		public static readonly Guid _GetXmlDocumentDataContainerFunction = new Guid("53dbb58e-9076-48c5-a308-79b7370df427"); 
        public static readonly Guid _GetValueListDataContainerFunction = new Guid("3c4eba5b-c4b0-441d-9666-f4fe9ec6f3c8");

        // These are used for item collection evaluations in ResultMemberInfo
		public static readonly Guid _XPathQueryFunction = new Guid("54606351-b7fd-4e4a-a464-ba7068d051b8");
		public static readonly Guid _SqlQueryFunction = new Guid("41ee735c-9b10-46e7-b20d-8495a2a6f44b");

        // Fictitious methods for faking out the templated logic formatters for ordering. 
		public static readonly Guid Seq_SimpleRuleFunction = new Guid("{A585E4EA-8D3F-4838-A9C1-5AC722A25D26}");
        /// <summary>
        /// These are public static Guid fields too, so they appear in GetFunctionNames alongside
        /// the runtime functions.
        /// </summary>
        public static readonly Guid Seq_ExclusiveRuleFunction = new Guid("{4123A1F6-765E-4CA1-8C37-E91A3AE852E3}");
        public static readonly Guid Seq_ExclusiveRuleConditionFunction = new Guid("{F5F8DFC9-C45D-4CA5-B38D-D1BEDF4F567A}");
        public static readonly Guid Seq_ExclusiveRuleOtherwiseFunction = new Guid("{72871BA9-D389-4A07-A05F-424599B44E40}");

        /// <summary>
        /// The static constructor body runs after all static field initializers, in textual order,
        /// so every GUID above is already set when reflection reads it, and the null initializer of
        /// the lookup field is replaced here.
        /// </summary>
        static FunctionIds()
        {
            FillFunctionNameLookup();
        }

        /// <summary>
        /// Initializes the mapping of guid function keys to symbolic names.
        /// </summary>
        private static void FillFunctionNameLookup()
        {
            // Each call creates a fresh dictionary; the static constructor makes the only call.
            _functionNameLookup = new Dictionary<Guid, string>();
            AppendFunctionNames(_functionNameLookup, typeof(FunctionIds));
        }

        /// <summary>
        /// Looks up the symbolic name of a function by its guid id key.
        /// </summary>
        /// <param name="id">the id of the guid</param>
        /// <returns>a string symbolic name of a function like 'SetValueAction' or null if its not defined.</returns>
        public static string GetFunctionName(Guid id)
        {
            string name;
            // Returns null for any GUID that no public static Guid field of this class or its
            // public nested classes holds.
            if (_functionNameLookup.TryGetValue(id, out name))
            {
                return name;
            }
            return null;
        }

        /// <summary>
        /// Iterates all the symbolic names and returns them for documentation.
        /// </summary>
        /// <returns>an array of symbolic names of defined functions.</returns>
        public static string[] GetFunctionNames()
        {
            // The names come in the dictionary's enumeration order with no sorting, and each call
            // makes a new array, so a caller can change it without affecting the lookup.
            return _functionNameLookup.Select((func) => func.Value).ToArray();
        }

        /// <summary>
        /// Method helps to build a lookup table/dictionary of guid ids mapped to their symbolic names for documentation/serialization purposes.
        /// </summary>
        /// <param name="functionList"></param>
        /// <param name="type"></param>
        private static void AppendFunctionNames(Dictionary<Guid, string> functionList, Type type)
        {
            // Type.GetFields() with no flags returns only public fields, both static and instance;
            // the private lookup field is not returned, and it is not a Guid in any case.
            foreach (System.Reflection.FieldInfo field in type.GetFields())
            {
                // Both checks must pass: a static field of another type is ignored, and so is an
                // instance Guid field.
                if (field.FieldType == typeof(Guid) && field.IsStatic)
                {
                    // Static fields are read with a null target object.
                    Guid id = (Guid)field.GetValue(null);
                    // Add throws ArgumentException if two fields hold the same GUID; thrown from
                    // the static constructor, it surfaces as TypeInitializationException on the
                    // first use of FunctionIds.
                    functionList.Add(id, field.Name);
                }
            }

            // BindingFlags.Public is enough for GetNestedTypes; non-public nested classes are
            // skipped, so a GUID placed in one would be missing from the lookup.
            foreach (Type nestedType in type.GetNestedTypes(System.Reflection.BindingFlags.Public))
            {
                // The recursion finishes each type's own fields before it descends, so the outer
                // class's fields are added before those of Execute, Fields and Containers.
                AppendFunctionNames(functionList, nestedType);
            }
        }
    }
}
