using System.Collections;
using System.Linq;
using System.Text;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Utilities
{
	/// <summary>
	/// Common shared methods to assist with rendering an IxbeLix ruleset.
	/// </summary>
	public class RuleDisplayUtility
	{
		/// <summary>
		/// Returns the complete list of entity element names from the rule's ruleapp.
		/// </summary>
		/// <param name="ruleDef"></param>
		/// <returns></returns>
		public static string[] GetEntityNames(RuleRepositoryDefBase ruleDef)
		{
			// Null def, rule app or entity list yields an empty array, never null.
			string[] elements = new string[0];

			if (ruleDef != null)
			{
				RuleApplicationDef ruleApp = ruleDef.ThisRuleApp;
				if (ruleApp != null)
				{
					EntityDefCollection entities = ruleApp.Entities;
					if (entities != null)
					{
						int count = entities.Count;
						elements = new string[count];

						for (int i = 0; i < count; i++)
						{
							elements[i] = entities[i].Name;
						}
					}
				}
			}

			return elements;
		}

		/// <summary>
		/// Returns the complete list of field names defined by the field container.
		/// </summary>
		/// <param name="fieldContainer"></param>
		/// <returns></returns>
		public static string[] GetFieldNames(IContainsFields fieldContainer)
		{
			// Null container or field list yields an empty array, never null.
			string[] elements = new string[0];

			if (fieldContainer != null)
			{
				FieldDefCollection fields = fieldContainer.Fields;
				if (fields != null)
				{
					int count = fields.Count;
					elements = new string[count];

					for (int i = 0; i < count; i++)
					{
						elements[i] = fields[i].Name;
					}
				}
			}

			return elements;
		}

		/// <summary>
		/// Visits every expressiondef and calls clear on it's hint table, if it has one. This is a destructive operation to the ruleapp!
		/// </summary>
		public static void ClearAllLanguageRuleHintTables(RuleApplicationDef ruleAppDef)
		{
			System.Action<IHaveHintTable> clearHintTable =
				hintTableOwner =>
				{
					// Null owners passed by the visitor are skipped.
					if (hintTableOwner != null)
						hintTableOwner.HintTable.Clear();
				};

			System.Action<IContainsIHaveHintTables> visitContainer =
				hintTableOwnerContainer => hintTableOwnerContainer.VisitIHaveHintTables(clearHintTable);

			ruleAppDef.VisitHintTableOwnerContainers(visitContainer);
		}

		[System.Reflection.Obfuscation]
		internal static long TryGetIndexFromString(string arg)
		{
            // Returns the decimal value of an all-digit string, or -1 for an empty string or any
            // other character; e.g. "12" gives 12, "1a" gives -1.
            if (arg.Length == 0)
                return -1;

            char[] asChars = arg.ToCharArray();
            long result = 0;
            for (int i = 0; i < arg.Length; i++)
            {
                if (asChars[i] < '0' || asChars[i] > '9')
                    return -1;
                // No overflow check; a digit run longer than a long holds wraps silently.
                result = 10 * result + asChars[i] - '0';
            }
            return result;
		}

		[System.Reflection.Obfuscation]
		internal static void AssignUniqueNameIfNeeded(ref long nextUniqueSuffix, RuleRepositoryDefBase newItem, IEnumerable container)
		{
			AssignUniqueNameIfNeeded(ref nextUniqueSuffix, newItem, container, null, null);
		}

        [System.Reflection.Obfuscation]
		internal static void AssignUniqueNameIfNeeded(ref long nextUniqueSuffix, RuleRepositoryDefBase newItem, IEnumerable container, string proposedName, IEnumerable alternateContainer)
        {
            // If we're deserializing, we can get blank names.
            // We can't throw if that's the case, and these parent defs don't use unique naming anyway.
            // So, skip this and bail
            string baseName = newItem.DefaultBaseName;
            if (baseName == "")
              return;

            // A negative suffix means not yet scanned: the container is searched once for the
            // highest numbered name, e.g. "Rule1" and "Rule4" make the next suffix 5.
            if (nextUniqueSuffix < 0)
            {
                nextUniqueSuffix = 1;
                foreach (RuleRepositoryDefBase def in container)
                {
                    if (def.Name.StartsWith(baseName))
                    {
                        long testOther = TryGetIndexFromString(def.Name.Substring(baseName.Length));
                        if (testOther >= nextUniqueSuffix)
                            nextUniqueSuffix = testOther + 1;
                    }
                }
            }
            else if(proposedName!=null)
            {
                // wonky copy/paste/duplicate/undelete support
                StringBuilder builder = new StringBuilder();
                bool seenNonDigit = false;
                // Drops trailing digits from the proposed name, e.g. "Rule12" becomes "Rule", so
                // copies get a new number on the same base.
                for (int i = proposedName.Length - 1; i >= 0; i--)
                {
                    // Assume we never see actual numbers in the middle of a name and visit in reverse order: once we see a non-digit, everything after has to be a digit.
                    if (seenNonDigit || !char.IsDigit(proposedName[i]))
                    {
                        seenNonDigit = true;
                        builder.Insert(0, proposedName[i]);
                    }
                }

                string sanitizedName = builder.ToString();
                // Only the alternate container is scanned when one is given; otherwise the item's
                // own container is used.
                foreach (RuleRepositoryDefBase def in alternateContainer ?? container)
                {
                    if (def.Name.StartsWith(sanitizedName))
                    {
                        long testOther = TryGetIndexFromString(def.Name.Substring(sanitizedName.Length));
                        if (testOther >= nextUniqueSuffix)
                            nextUniqueSuffix = testOther + 1;
                    }
                }
                baseName = sanitizedName;
            }

            // The counter is advanced after each use, so later items keep counting without
            // rescanning.
            newItem.Name = baseName + nextUniqueSuffix;
            nextUniqueSuffix++;
        }
    }
}
