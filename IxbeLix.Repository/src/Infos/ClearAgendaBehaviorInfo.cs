/*
 * Holds an agenda-clearing setting for a rule info: a clear mode and a ring number, plus an info
 * id. Setting the provider through IRequiresInfoProvider stores it and then calls the virtual
 * Initialize hook, so subclasses can finish their setup only after a provider is available.
 */
using IxbeLix.Repository.Infos.Loaders;

namespace IxbeLix.Repository.Infos
{
    internal class ClearAgendaBehaviorInfo : IRequiresInfoProvider, IClearAgendaBehaviorInfo
    {
        #region Members

        protected IRuleAppInfoProvider _provider;

        #endregion

        #region Methods
        /// <summary>
        /// Empty hook called right after the provider is stored; subclasses can override it.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Adds no usages by default, because this behavior references no other infos.
        /// </summary>
        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        { }

        #endregion

        #region IRequiresInfoProvider Member

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            // Runs after the field is assigned, so an override of Initialize can already read
            // Provider.
            Initialize();
        }

        #endregion

        #region IClearAgendaBehaviorInfo Members

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }
        public int InfoId { get; set; }
        public int BelowRingNumber { get; set; }
        public AgendaClearMode ClearMode { get; set; }
        #endregion
    }
}
