/*
 * Gathers the entities and value lists of the rule application that owns a given definition, plus
 * a fixed list of scalar data types, and exposes them as arrays. Value lists are collected by
 * walking data folders recursively. Entities and ValueLists stay null when the context is null or
 * has no rule app, while DataTypes is always filled. Dispose only drops the three references,
 * after which every property returns null.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.ValueLists;
using System.Linq;

namespace IxbeLix.Repository.Vocabulary
{
    public class PlaceholderAcceptsProvider : IDisposable
    {
        private EntityDef[] _entities;
        private ValueListDef[] _lists;
        private DataType[] _dataTypes;

        public PlaceholderAcceptsProvider(RuleRepositoryDefBase context)
        {
            if (context != null)
            {
                RuleApplicationDef ruleApp = context.GetRuleApp();
                if (ruleApp != null)
                {
                    // OfType keeps only EntityDef items; ToArray takes a snapshot, so later
                    // changes to the rule app are not seen.
                    _entities = ruleApp.Entities.OfType<EntityDef>().ToArray();
                    // ToArray forces the lazy recursive iterator to run once, here in the
                    // constructor.
                    _lists = GetValueListsRecursingDataFolders(ruleApp.DataElements).ToArray();
                }
            }
            // The same six types accepted by DataTypeImpersonationDef, without None.
            _dataTypes = new DataType[]
            {
                DataType.Boolean,
                DataType.Date,
                DataType.DateTime,
                DataType.Integer,
                DataType.Number,
                DataType.String
            };
        }

        /// <summary>
        /// Lazy depth-first walk: each folder's lists are yielded in place, in element order.
        /// Elements that are neither value lists nor folders are skipped.
        /// </summary>
        private static IEnumerable<ValueListDef> GetValueListsRecursingDataFolders(IEnumerable<DataElementDef> dataElements)
        {
            foreach(var dde in dataElements)
            {
                switch(dde.DataElementType)
                {
                    case DataElementType.InlineValueList:
                    case DataElementType.LinkedValueList:
                        yield return (ValueListDef)dde;
                        break;

                    case DataElementType.DataFolder:
                        foreach(var valueList in GetValueListsRecursingDataFolders(((DataFolderDef)dde).DataElements))
                        {
                            yield return valueList;
                        }
                        break;
                }
            }
        }

        public EntityDef[] Entities { get { return _entities; } }
        public ValueListDef[] ValueLists { get { return _lists; } }
        public DataType[] DataTypes { get { return _dataTypes; } }

        #region IDisposable Members

        public void Dispose()
        {
            // Clears the references only; the arrays are not reused, and properties read after
            // this return null.
            _entities = null;
            _lists = null;
            _dataTypes = null;
        }

        #endregion
    }
}
