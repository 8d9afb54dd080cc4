/*
 * Records one validation rule's outcome from a catalog diagnostic run as a data contract, with
 * static helpers that summarize or print arrays of these outcomes.
 * ConvertToRuleAppDiagnosticResults skips passing results and merges failing corruption results
 * into one entry per rule app name, or into one catalog-wide entry. It keeps each failing warning
 * or information result as its own entry and puts the corruption entries first. The two report
 * pairs print a long or a compact line per result, and their array forms join those lines.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace IxbeLix.Repository.Client
{
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public sealed class DiagnosticResult
    {
        /// <summary>
        /// Only Corruption results are merged by rule app during conversion; Warning and
        /// Information results stay one entry per result.
        /// </summary>
        public enum ResultType
        {
            Corruption = 0,
            Warning = 1,
            Information = 2
        }

        [DataMember]
        public DiagnosticResult.ResultType Type { get; set; }

        [DataMember]
        public string ValidationRuleName { get; set; }

        /// <summary>
        /// Both reports print this number padded to four digits, so 7 appears as VR0007.
        /// </summary>
        [DataMember]
        public int ValidationRuleNumber { get; set; }

        /// <summary>
        /// False marks a failed rule; only failed results reach the converted output, and the
        /// reports print PASSED or FAILED from this flag.
        /// </summary>
        [DataMember]
        public bool IsValid { get; set; }

        [DataMember]
        public bool RepairWillDeleteRevisions { get; set; }

        /// <summary>
        /// Conversion copies this value into RuleAppDiagnosticResult.RepairWillUndoCheckout.
        /// </summary>
        [DataMember]
        public bool RepairWillUndoLatest { get; set; }

        [DataMember]
        public int TotalRecordCount { get; set; }

        [DataMember]
        public int InvalidRecordCount { get; set; }

        /// <summary>
        /// Null or empty means the corruption names no rule app; conversion then files it under the
        /// catalog-wide entry with an empty name.
        /// </summary>
        [DataMember]
        public string[] RuleAppsAffected { get; set; }

        [DataMember]
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Per-rule-app summary built by conversion and not a data contract. Message and both
        /// repair flags are settable because merging appends text to an existing entry and raises
        /// its flags.
        /// </summary>
        public sealed class RuleAppDiagnosticResult
        {
            public ResultType Type { get; set; }

            public string RuleAppName { get; set; }

            public string Message { get; set; }

            public bool RepairWillDeleteRevisions { get; set; }

            public bool RepairWillUndoCheckout { get; set; }

            public RuleAppDiagnosticResult(ResultType type, string ruleAppName, string message, bool repairWillDeleteRevisions, bool repairWillUndoCheckout)
            {
                this.Type = type;
                this.RuleAppName = ruleAppName;
                this.Message = message;
                RepairWillDeleteRevisions = repairWillDeleteRevisions;
                RepairWillUndoCheckout = repairWillUndoCheckout;
            }
        }

        /// <summary>
        /// Returns a new array and never null; a null input gives an empty array. For example, two
        /// failing corruption results both naming "A", one failing warning and one passing
        /// information result give two entries: the merged corruption for A, then the warning.
        /// </summary>
        public static RuleAppDiagnosticResult[] ConvertToRuleAppDiagnosticResults(DiagnosticResult[] results)
        {
            if (results == null)
                return new RuleAppDiagnosticResult[0];

            var corruptionErrors = new Dictionary<string, RuleAppDiagnosticResult>();
            var warnings = new List<RuleAppDiagnosticResult>();
            var informations = new List<RuleAppDiagnosticResult>();
            var converted = new List<RuleAppDiagnosticResult>();

            // A null element in results throws NullReferenceException at result.IsValid.
            foreach (var result in results)
            {
                // Passing results are skipped entirely, so an input whose results all pass
                // converts to an empty array.
                if (!result.IsValid)
                {
                    switch (result.Type)
                    {
                        case DiagnosticResult.ResultType.Corruption:
                            // some corruption errors apply to the entire catalog and others do not have specifc RuleApp inforamtion
                            if (result.RuleAppsAffected == null || result.RuleAppsAffected.Length == 0)
                            {
                                RuleAppDiagnosticResult resultForThisCatalog;
                                // The first catalog-wide corruption creates the entry and later
                                // ones only append their message, so the repair flags stay those
                                // of the first such result.
                                if (!corruptionErrors.TryGetValue(string.Empty, out resultForThisCatalog))
                                {
                                    resultForThisCatalog = new RuleAppDiagnosticResult(result.Type, string.Empty, result.ValidationMessage, result.RepairWillDeleteRevisions, result.RepairWillUndoLatest);

                                    corruptionErrors[string.Empty] = resultForThisCatalog;
                                }
                                else
                                {
                                    // A null or empty message adds nothing; otherwise the text
                                    // goes on a new line, so "X" followed by "Y" reads as "X", a
                                    // newline, then "Y".
                                    resultForThisCatalog.Message += string.IsNullOrEmpty(result.ValidationMessage) ? "" : (Environment.NewLine + result.ValidationMessage);
                                }
                            }
                            else
                            {
                                // check to see if this corruption applies to a specific RuleApp and handle accordingly
                                foreach (var ruleapp in result.RuleAppsAffected)
                                {
                                    // A null name shares the empty key with catalog-wide
                                    // corruption, so the two merge into one entry; when that entry
                                    // is created here, its RuleAppName stays null rather than
                                    // empty.
                                    var key = ruleapp ?? string.Empty;  // empty key is used for null RuleApp or to apply to the entire catalog
                                    RuleAppDiagnosticResult resultForThisCatalog;
                                    if (!corruptionErrors.TryGetValue(key, out resultForThisCatalog))
                                    {
                                        resultForThisCatalog = new RuleAppDiagnosticResult(DiagnosticResult.ResultType.Corruption, ruleapp, result.ValidationMessage, result.RepairWillDeleteRevisions, result.RepairWillUndoLatest);
                                        corruptionErrors[key] = resultForThisCatalog;
                                    }
                                    else
                                    {
                                        resultForThisCatalog.Message += string.IsNullOrEmpty(result.ValidationMessage) ? "" : (Environment.NewLine + result.ValidationMessage);
                                    }

                                    // if any errors are marked as being repairable via revision delete or undo checkout we should retain those flags as align
                                    if (!resultForThisCatalog.RepairWillDeleteRevisions) resultForThisCatalog.RepairWillDeleteRevisions = result.RepairWillDeleteRevisions;
                                    if (!resultForThisCatalog.RepairWillUndoCheckout) resultForThisCatalog.RepairWillUndoCheckout = result.RepairWillUndoLatest;
                                }
                            }
                            break;

                        case DiagnosticResult.ResultType.Warning:
                            warnings.Add(new RuleAppDiagnosticResult(result.Type, string.Empty, result.ValidationMessage, result.RepairWillDeleteRevisions, result.RepairWillUndoLatest));
                            break;

                        case DiagnosticResult.ResultType.Information:
                            informations.Add(new RuleAppDiagnosticResult(result.Type, string.Empty, result.ValidationMessage, result.RepairWillDeleteRevisions, result.RepairWillUndoLatest));
                            break;

                    }
                }
            }

            if (corruptionErrors.Count > 0)
            {
                converted.AddRange(corruptionErrors.Values);
                converted.Sort((x, y) =>
                                    {
                                        if (x.Type == DiagnosticResult.ResultType.Corruption && y.Type != DiagnosticResult.ResultType.Corruption)
                                            return 1;
                                        if (x.Type != DiagnosticResult.ResultType.Corruption && y.Type == DiagnosticResult.ResultType.Corruption)
                                            return -1;
                                        return 0;
                                    });

                
            }

            // Warnings and information entries keep their input order after the corruption entries
            // and are never merged, even when their messages repeat.
            converted.AddRange(warnings);
            converted.AddRange(informations);

            return converted.ToArray();
        }

        /// <summary>
        /// Each line is followed by Environment.NewLine, so non-empty output ends with a newline; a
        /// null array gives an empty string and a null element gives an empty line.
        /// </summary>
        public static string GetDiagnosticRuleReport(DiagnosticResult[] results)
        {
            if (results == null)
                return string.Empty;

            StringBuilder reports = new StringBuilder();

            foreach (var result in results)
            {
                reports.Append(GetDiagnosticRuleReport(result));
                reports.Append(Environment.NewLine);
            }

            return reports.ToString();
        }

        public static string GetDiagnosticRuleReport(DiagnosticResult result)
        {
            if (result == null)
                return string.Empty;

            // For rule 12 failing as a Warning over 40 records with 3 invalid, the line is
            // "Rule:VR0012 Result:FAILED, Type:Warning TotalRecords:40, InvalidRecords:3." PadLeft
            // only widens, so rule 12345 prints as VR12345.
            return string.Format("Rule:VR{0} Result:{1}, Type:{2} TotalRecords:{3}, InvalidRecords:{4}.",
                                result.ValidationRuleNumber.ToString().PadLeft(4, '0'), result.IsValid ? "PASSED" : "FAILED", result.Type, result.TotalRecordCount, result.InvalidRecordCount);
        }

        /// <summary>
        /// Joins the compact lines the same way the long report joins its lines, with a newline
        /// after each.
        /// </summary>
        [System.Reflection.Obfuscation]
        internal static string GetShortDiagnosticReport(DiagnosticResult[] results)
        {
            if (results == null)
                return string.Empty;

            StringBuilder reports = new StringBuilder();

            foreach (var result in results)
            {
                reports.Append(GetShortDiagnosticReport(result));
                reports.Append(Environment.NewLine);
            }

            return reports.ToString();
        }

        [System.Reflection.Obfuscation]
        internal static string GetShortDiagnosticReport(DiagnosticResult result)
        {
            if (result == null)
                return string.Empty;

            // The same rule 12 example gives "VR0012:FAILED,Total:40,Invalid:3."; the result type
            // is left out of this form.
            return string.Format("VR{0}:{1},Total:{2},Invalid:{3}.",
                                result.ValidationRuleNumber.ToString().PadLeft(4, '0'), result.IsValid ? "PASSED" : "FAILED", result.TotalRecordCount, result.InvalidRecordCount);
        }
    }
}
