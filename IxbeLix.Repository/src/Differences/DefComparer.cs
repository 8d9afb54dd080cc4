/*
 * Compares two repository defs and returns a collection of difference messages. Every def in the
 * rule application is first indexed by GUID, and each item under ToDef is paired with the def that
 * has the same GUID. The pairs are then compared, in parallel when requested, with every
 * comparison writing into one shared message collection. Template and UDF additions and removals
 * are found afterwards, by GUID set difference, and only when both sides are whole rule
 * applications. Cancelling the token makes FindDifferences return null instead of a partial
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeLix.Repository.Extensions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Differences
{
	public class DefComparer
	{
		private readonly RuleApplicationDef _ruleApplicationDef;
		/// <summary>
		/// Its MaxDegreeOfParallelism is reused for both the collection phase and the comparison
		/// phase.
		/// </summary>
		private readonly ParallelOptions _collectParallelOptions = new ParallelOptions();

		/// <summary>
		/// GUID-to-def index of the whole rule application, rebuilt on every call to
		/// CollectItemsToCompare.
		/// </summary>
		private readonly Dictionary<Guid, RuleRepositoryDefBase> _defLookup = new Dictionary<Guid, RuleRepositoryDefBase>();

		public event EventHandler<DefComparerProgressEventArgs> ProgressUpdated;

		public RuleRepositoryDefBase CompareDef { get; }

		public RuleRepositoryDefBase ToDef { get; }

		public DefComparer(RuleRepositoryDefBase compare, RuleRepositoryDefBase to)
			: this(compare, to, false)
		{ }

		public DefComparer(RuleRepositoryDefBase compare, RuleRepositoryDefBase to, bool useMultipleThreads)
		{
			// -1 lets Parallel.ForEach choose the number of threads, while 1 runs each loop on a
			// single thread.
			_collectParallelOptions.MaxDegreeOfParallelism = useMultipleThreads ? -1 : 1;

			if (compare == null) throw new ArgumentNullException(nameof(compare));
			if (to == null) throw new ArgumentNullException(nameof(to));

			CompareDef = compare;
			ToDef = to;

			// The lookup index is built from the rule application of CompareDef when it has one,
			// and from ToDef's otherwise.
			_ruleApplicationDef = CompareDef.GetRuleApp() ?? ToDef.GetRuleApp();
		}

		public RuleRepositoryDifferenceMessageCollection FindDifferences()
		{
			// Uses a token that can never be cancelled, so this overload never returns null
			// because of cancellation.
			return FindDifferences(new CancellationToken(false));
		}

		public RuleRepositoryDifferenceMessageCollection FindDifferences(CancellationToken token)
		{
			OnProgressUpdated(5, "Collecting items to compare...");
			CollectItemsToCompare(out List<RuleRepositoryDefBase> compareFromItems, out ConcurrentDictionary<Guid, CompareDefPair> matchedDefs);

			OnProgressUpdated(5, "Comparing items...");
			var comparisonOptions = new ParallelOptions
			                        {
				                        CancellationToken = token,
				                        MaxDegreeOfParallelism = _collectParallelOptions.MaxDegreeOfParallelism
			                        };

			var messages = new RuleRepositoryDifferenceMessageCollection();

			// Held as a double so that processed / valueCount is a fractional division. The root
			// pair is always collected, so the count is at least 1.
			double valueCount = matchedDefs.Values.Count;
			int processed = 0;

			try
			{
				Parallel.ForEach(matchedDefs.Values, comparisonOptions, comparePair =>
				{
					// Interlocked keeps the shared counter correct across threads, and progress is
					// reported once every 100 pairs. For example, with 250 pairs, the 200th gives
					// 200/250*100 = 80%. With 10,000 pairs, the 100th gives 1%, which is raised to
					// the 5% floor. The ceiling is 95%.
					if (Interlocked.Increment(ref processed) % 100 == 0)
					{
						int percent = (int)(processed / valueCount * 100);
						percent = Math.Max(percent, 5);
						percent = Math.Min(percent, 95);

						OnProgressUpdated(percent, "Comparing items...");
					}

					comparePair.CompareFromDef.FindDifferences(comparePair.CompareToDef, messages);
				});

				// Runs only after every pair has been compared, and in the same try, so
				// cancellation during the loop skips this step.
				FindAddedAndRemovedTemplates(messages);
				FindAddedAndRemovedUdfs(messages);
			}
			catch (OperationCanceledException)
			{
				// Parallel.ForEach throws OperationCanceledException when the token is cancelled.
				// The partial results are dropped and null is returned.
				messages = null;
			}

			return messages;
		}

		private void CollectItemsToCompare(out List<RuleRepositoryDefBase> compareItems, out ConcurrentDictionary<Guid, CompareDefPair> matchedDefs)
		{
			// Build a cache of GUIDs so that "look-up" defs don't need to be found by walking the tree.
			_defLookup.Clear();
			foreach (RuleRepositoryDefBase def in _ruleApplicationDef.AsEnumerable())
			{
				// A GUID that appears twice anywhere in the rule application stops the comparison
				// with an error naming both authoring paths.
				if (_defLookup.TryGetValue(def.Guid, out RuleRepositoryDefBase matchingDef))
				{
					throw new InvalidOperationException($"The following two items have the same GUID ({def.Guid}): '{def.AuthoringElementPath}' and '{matchingDef.AuthoringElementPath}'. Each item must have its own GUID.");
				}

				_defLookup[def.Guid] = def;
			}

			compareItems = CompareDef.AsEnumerable().ToList();
			List<RuleRepositoryDefBase> toDefItems = ToDef.AsEnumerable().ToList();

			var collectedDefs = new ConcurrentDictionary<Guid, CompareDefPair>();

			// The two roots are always paired, even when their GUIDs differ.
			collectedDefs.TryAdd(CompareDef.Guid, new CompareDefPair(CompareDef, ToDef));
			Parallel.ForEach(toDefItems, _collectParallelOptions, toDef =>
			{
				RuleRepositoryDefBase fromDef = LookUpDef(toDef.Guid);
				if (fromDef != null)
				{
					// Keyed by the GUID of the matched def, and the concurrent indexer lets
					// threads write at once, the last write winning. A def under ToDef with no
					// match gets no pair; its addition is reported only by the template and UDF
					// checks.
					collectedDefs[fromDef.Guid] = new CompareDefPair(fromDef, toDef);
				}
			}
			        );

			matchedDefs = collectedDefs;

			// The count is taken before the loop appends items, so only the original tree items
			// are scanned. Vocabulary entries appended here are not examined again.
			int count = compareItems.Count;
			for (int i = 0; i < count; i++)
			{
				RuleRepositoryDefBase def = compareItems[i];

				if (!(def is VocabularyDef vocDef))
				{
					continue;
				}

				// availability tuples
				compareItems.AddRange(vocDef.TemplateAvailabilitySettings);

				for (int ti = 0; ti < vocDef.Templates.Count; ti++)
				{
					var template = vocDef.Templates[ti];

					// template
					compareItems.Add(template);

					for (int pi = 0; pi < template.Placeholders.Count; pi++)
					{
						TemplatePlaceholderDef placeHolder = (TemplatePlaceholderDef)template.Placeholders[pi];

						// placeholder
						compareItems.Add(placeHolder);

						// placeholder accepts
						compareItems.AddRange(placeHolder.Accepts);
					}
				}
			}
		}

		private RuleRepositoryDefBase LookUpDef(Guid guid)
		{
			// Items outside the tree walk are looked up through LookupItem on the rule
			// application, and null is returned when neither source has the GUID.
			if (!_defLookup.TryGetValue(guid, out RuleRepositoryDefBase lookUpDef))
			{
				// Fall-back - see if this def lives somewhere else, like in a 'living assessment' construct
				lookUpDef = _ruleApplicationDef.LookupItem(guid);
			}

			return lookUpDef;
		}

		private void FindAddedAndRemovedTemplates(RuleRepositoryDifferenceMessageCollection messages)
		{
			// Both template checks and UDF checks apply only when both sides are whole rule
			// applications.
			if (!(CompareDef is RuleApplicationDef) || !(ToDef is RuleApplicationDef))
			{
				return;
			}

			var compareTemplateDefs = GetTemplateDefs((RuleApplicationDef)CompareDef);
			var toTemplateDefs = GetTemplateDefs((RuleApplicationDef)ToDef);

			foreach (var compareItem in compareTemplateDefs)
			{
				if (!toTemplateDefs.ContainsKey(compareItem.Key))
				{
					// The text names the template's grandparent when there is one. For example,
					// "Rate was removed from Pricing"; otherwise just "Rate was removed".
					messages.Add(
						RuleRepositoryDifferenceType.Deleted,
						RuleElementType.None,
						compareItem.Value.AuthoringElementPath,
						compareItem.Value.Parent?.Parent == null ? compareItem.Value.Name + " was removed" : compareItem.Value.Name + " was removed from " + compareItem.Value.Parent.Parent.Name,
						compareItem.Key);
				}
			}
			foreach (var toItem in toTemplateDefs)
			{
				if (!compareTemplateDefs.ContainsKey(toItem.Key))
				{
					messages.Add(
						RuleRepositoryDifferenceType.Inserted,
						RuleElementType.None,
						toItem.Value.AuthoringElementPath,
						toItem.Value.Parent?.Parent == null ? toItem.Value.Name + " was added" : toItem.Value.Name + " was added to " + toItem.Value.Parent.Parent.Name,
						toItem.Key);
				}
			}
		}

		private Dictionary<Guid, DefTemplateBaseDef> GetTemplateDefs(RuleApplicationDef def)
		{
			Dictionary<Guid, DefTemplateBaseDef> templateDefs = new Dictionary<Guid, DefTemplateBaseDef>();
			foreach (var templateDef in def.GetChildDefsByType<DefTemplateBaseDef>())
			{
				// When a GUID repeats, the first template found is kept and later ones are
				// ignored.
				if (!templateDefs.ContainsKey(templateDef.Guid))
				{
					templateDefs.Add(templateDef.Guid, templateDef);
				}
			}

			return templateDefs;
		}

		private void FindAddedAndRemovedUdfs(RuleRepositoryDifferenceMessageCollection messages)
		{
			if (!(CompareDef is RuleApplicationDef) || !(ToDef is RuleApplicationDef))
			{
				return;
			}

			var compareUdfDefs = GetUdfDefs((RuleApplicationDef)CompareDef);
			var toUdfDefs = GetUdfDefs((RuleApplicationDef)ToDef);

			foreach (var compareItem in compareUdfDefs)
			{
				if (!toUdfDefs.ContainsKey(compareItem.Key))
				{
					// Unlike the template messages, these read Parent.Name without a null check,
					// so every UDF is expected to have a parent.
					messages.Add(
						RuleRepositoryDifferenceType.Deleted,
						RuleElementType.None,
						compareItem.Value.AuthoringElementPath,
						compareItem.Value.Name + " was removed from " + compareItem.Value.Parent.Name,
						compareItem.Key);
				}
			}
			foreach (var toItem in toUdfDefs)
			{
				if (!compareUdfDefs.ContainsKey(toItem.Key))
				{
					messages.Add(
						RuleRepositoryDifferenceType.Inserted,
						RuleElementType.None,
						toItem.Value.AuthoringElementPath,
						toItem.Value.Name + " was added to " + toItem.Value.Parent.Name,
						toItem.Key);
				}
			}
		}

		private Dictionary<Guid, UdfDef> GetUdfDefs(RuleApplicationDef def)
		{
			// ToDictionary throws ArgumentException when two UDFs share a GUID.
			return def.GetChildDefsByType<UdfDef>().ToDictionary(udfDef => udfDef.Guid);
		}

		private void OnProgressUpdated(int percentComplete, string comparingItems)
		{
			// Raised on whichever thread reports progress, including worker threads of the
			// parallel loop.
			ProgressUpdated?.Invoke(this, new DefComparerProgressEventArgs(percentComplete, comparingItems));
		}

		/// <summary>
		/// An immutable pair holding the source def and the def it is compared against.
		/// </summary>
		private sealed class CompareDefPair
		{
			public readonly RuleRepositoryDefBase CompareFromDef;
			public readonly RuleRepositoryDefBase CompareToDef;

			public CompareDefPair(RuleRepositoryDefBase compareFromDef, RuleRepositoryDefBase compareToDef)
			{
				CompareFromDef = compareFromDef;
				CompareToDef = compareToDef;
			}
		}
	}
}
