/*
 * Turns a container's vocabulary definitions into a named VocabularyInfo holding expression
 * template infos, each with ordered placeholders. Load_ExpressionTemplateVocabulary creates the
 * info and sets its full name, then Append_ExpressionTemplateVocabulary passes each expression
 * template definition to LoadExpressionTemplateInfoDef. That method validates the definition,
 * records an authoring error and skips it if invalid, or adds a filled template info to the
 * collection otherwise. The collection is created by Initialize, which runs from SetInfoProvider,
 * so the provider must be set before templates are added. Interface callers see the collection
 * only through its read-only view.
 */
using System;

using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Holds the expression templates available for business rule authoring under one container.
    /// The collection exists only after the provider is set.
    /// </summary>
    internal class VocabularyInfo : IRequiresInfoProvider, IVocabularyInfo, IVisualDisplayInfo
    {
        #region Data Members
        /// <summary>
        /// Assigned only through the explicit IRequiresInfoProvider implementation; protected so
        /// subclasses can read it.
        /// </summary>
        protected IRuleAppInfoProvider _provider;
        private VocabularyInfoExpressionTemplatesCollection _expressionTemplates;
        #endregion

        /// <summary>
        /// An override that does not call the base leaves _expressionTemplates null, and loading
        /// templates then fails.
        /// </summary>
        protected virtual void Initialize()
        {
            _expressionTemplates = new VocabularyInfoExpressionTemplatesCollection(this);
        }

        #region Append Info Usage
        /// <summary>
        /// Adds nothing to the table; a subclass can override this to report usages.
        /// </summary>
        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }
        #endregion

        #region Loader

        public class VocabularyLoader
        {
            /// <summary>
            /// True only when a vocabulary exists with at least one template.
            /// </summary>
            public static bool HasVocabularly(IxbeLix.Repository.Vocabulary.IContainsVocabulary vocabContainer)
            {
                // The checks run in this order so that a null vocabulary or null Templates returns
                // false before Count is read.
                if (vocabContainer.Vocabulary == null)
                    return false;
                if (vocabContainer.Vocabulary.Templates == null)
                    return false;
                if (vocabContainer.Vocabulary.Templates.Count == 0)
                    return false;

                return true;
            }

            /// <summary>
            /// Only ExpressionTemplateDef entries are loaded and other template kinds are skipped.
            /// A vocabulary whose Templates is null throws here.
            /// </summary>
            public static void Append_ExpressionTemplateVocabulary(InfoLoadEngine loadEngine, VocabularyInfo toVocabInfo, IxbeLix.Repository.Vocabulary.IContainsVocabulary vocabContainer)
            {
                if (vocabContainer.Vocabulary != null)
                {
                    // Templates are visited in definition order, so valid templates are added in
                    // that order.
                    foreach (var currentTemplateDef in vocabContainer.Vocabulary.Templates)
                    {
                        if (currentTemplateDef is IxbeLix.Repository.Vocabulary.ExpressionTemplateDef)
                        {
                            // The cast matches the type test above; other template kinds never
                            // reach the loader.
                            LoadExpressionTemplateInfoDef(loadEngine, toVocabInfo, (IxbeLix.Repository.Vocabulary.ExpressionTemplateDef)currentTemplateDef);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns null when the container has no vocabulary, so callers must check for null. A
            /// vocabulary with no valid templates still returns an empty info.
            /// </summary>
            public static VocabularyInfo Load_ExpressionTemplateVocabulary(InfoLoadEngine loadEngine, string parentContainerFullName, IxbeLix.Repository.Vocabulary.IContainsVocabulary vocabContainer)
            {
                try
                {
                    // Stays null when the container has no vocabulary, which is the null result
                    // callers must handle.
                    VocabularyInfo vocabInfo = null;
                    if (vocabContainer.Vocabulary != null)
                    {
                        vocabInfo = loadEngine.NewInfo<VocabularyInfo>();
                        // For parent "Rules.Order" this gives "Rules.Order.Vocabulary"; each
                        // template's full name then adds its function name.
                        vocabInfo.FullName = parentContainerFullName + ".Vocabulary";
                        Append_ExpressionTemplateVocabulary(loadEngine, vocabInfo, vocabContainer);
                    }
                    return vocabInfo;
                }
                catch (Exception ex)
                {
                    // Any failure, including a null Templates list, surfaces with this message;
                    // the original exception is kept as the inner exception.
                    throw new Exception("Failed to load expression template vocabulary", ex);
                }
            }

            /// <summary>
            /// Invalid templates are recorded as authoring errors and skipped, so the remaining
            /// templates still load.
            /// </summary>
            private static void LoadExpressionTemplateInfoDef(InfoLoadEngine engine, VocabularyInfo vocabularyInfo, IxbeLix.Repository.Vocabulary.ExpressionTemplateDef expressionTemplateDef)
            {
                BuildErrorMessage message;
                // The function name is checked first; the error message is built from the
                // template's Name, and the template is not added to the collection.
                if (!RepositoryValidation.IsValidElementName(expressionTemplateDef.FunctionName, true, true, out message))
                {
                    BuildErrorMessage errorMessage = AuthoringErrorMessages.Factory.TemplateHasInvalidFunctionName(expressionTemplateDef.Name);
                    engine.RecordAuthoringError(expressionTemplateDef, errorMessage);
                    return;
                }
                // Null, empty or whitespace-only prototypes such as "  " are rejected here, before
                // anything is added.
                if (string.IsNullOrWhiteSpace(expressionTemplateDef.ExpressionPrototype))
                {
                    BuildErrorMessage errorMessage = AuthoringErrorMessages.Factory.TemplateHasBlankExpressionPrototype(expressionTemplateDef.Name);
                    engine.RecordAuthoringError(expressionTemplateDef, errorMessage);
                    return;
                }

                // The info is added only after both checks pass, so a rejected template leaves no
                // partial entry.
                ExpressionTemplateInfo templateInfo = vocabularyInfo.ExpressionTemplates.AddNew();
                engine.CreateSourceDefInfo(expressionTemplateDef, templateInfo);
                templateInfo.FunctionName = expressionTemplateDef.FunctionName;
                // With vocabulary "Rules.Order.Vocabulary" and function name "Total" this gives
                // "Rules.Order.Vocabulary.Total", so FullName must be set on the vocabulary first.
                templateInfo.FullName = vocabularyInfo.FullName + "." + templateInfo.FunctionName;
                templateInfo.LanguagePrototype = expressionTemplateDef.BusinessLanguagePrototype;
                templateInfo.ExpressionPrototype = expressionTemplateDef.ExpressionPrototype;
                templateInfo.SupportsFunctionSyntax = true; // only function syntax is supported
                // Placeholder indexes follow definition order, starting at 0.
                int templateIndex = 0;
                foreach (var placeholderDef in expressionTemplateDef.Placeholders)
                {
                    ExpressionTemplatePlaceholderInfo placeholderInfo = templateInfo.Placeholders.AddNew();
                    placeholderInfo.DisplayText = placeholderDef.DisplayText;
                    placeholderInfo.Name = placeholderDef.Name;
                    // For placeholders A, B and C this assigns indexes 0, 1 and 2.
                    placeholderInfo.Index = templateIndex;
                    templateIndex++;
                }
            }
        }
        #endregion

        #region IRequiresInfoProvider Members

        /// <summary>
        /// The provider is stored before Initialize runs, so the new collection is built with the
        /// provider already set. Each call creates a new, empty collection and drops any templates
        /// loaded before.
        /// </summary>
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            Initialize();
        }
        
        public IRuleAppInfoProvider Provider
        {
            // Null until SetInfoProvider has been called.
            get { return _provider; }
        }
        #endregion

        #region Info Members

        public int InfoId
        {
            get;
            set;
        }

        #endregion

        #region IVocabularyInfo Members

        IVocabularyInfoExpressionTemplatesCollection IVocabularyInfo.ExpressionTemplates
        {
            // Interface callers receive the read-only view, so templates can only be added through
            // the ExpressionTemplates property.
            get { return ExpressionTemplates.ReadOnly; }
        }

        #endregion

        public VocabularyInfoExpressionTemplatesCollection ExpressionTemplates
        {
            get { return _expressionTemplates; }
        }

        /// <summary>
        /// A plain stored flag; the loader in this class never sets it, so it stays false unless
        /// set elsewhere.
        /// </summary>
        public bool ExpressionTemplates_HasMembers
        {
            get;
            set;
        }

        /// <summary>
        /// The loader sets this to the parent's name plus ".Vocabulary" before appending templates,
        /// because each template's full name is built from it.
        /// </summary>
        public string FullName
        {
            get;
            set;
        }

        #region IVisualDisplayInfo Members

        bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
        {
            // Always false, so no trace evaluation detail is offered for a vocabulary.
            get { return false; }
        }

        string IVisualDisplayInfo.TreeIconName
        {
            // A fixed name, the same for every vocabulary.
            get { return "Vocabulary"; }
        }
        #endregion

    }

}
