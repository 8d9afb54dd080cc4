/*
 * Adds three millisecond counters to PerformanceBase; callers fill them as public fields,
 * TotalTime sums them and Clean zeroes them. For example, 120 for the diff gram, 30 for the rule
 * app load and 5 for the operation context give a TotalTime of 155.
 */
using System;
// ReSharper disable once CheckNamespace
namespace IxbeLix.Repository.Client
{
    [System.Reflection.Obfuscation]
    class ClientPerf : Common.Monitoring.PerformanceBase
    {
        #region Properties

        public long DiffGramGeneratedTime;
        public long ExistingRuleAppLoadTime;
        public long OperationContextTime;

        public override long TotalTime
        {
            get { return (DiffGramGeneratedTime + ExistingRuleAppLoadTime + OperationContextTime); }
        }

        #endregion

        #region Methods

        public long EndSegment(string description)
        {
            return base.EndSegment();
        }

        /// <summary>
        /// Resets only these three counters, so TotalTime reads 0 afterwards; the base EndSegment
        /// state is not touched here.
        /// </summary>
        public override void Clean()
        {
            this.DiffGramGeneratedTime = 0;
            this.ExistingRuleAppLoadTime = 0;
            this.OperationContextTime = 0;
        }

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendFormat("Diff gram generated: {0} msecs.{1}", DiffGramGeneratedTime, Environment.NewLine);
            builder.AppendFormat("Existing rule app load: {0} msecs.{1}", ExistingRuleAppLoadTime, Environment.NewLine);
            builder.AppendFormat("Operation context: {0} msecs.{1}", OperationContextTime, Environment.NewLine);

            return base.ToString();
        }

        #endregion
    }
}
