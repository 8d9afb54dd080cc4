/*
 * Collects versions in append order, each with a name, an effective date and a creation date.
 * ToString renders them as a call expression to a version-index function chosen by the selection
 * mode. Dates are written as yyyy-MM-dd between # signs. GetVersionNames lists the names in the
 * same order as the date arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeLix.Repository.Infos.Builders
{
    internal class GetVersionBuilder
    {
        /// <summary>
        /// Item1 is the version name, Item2 the effective date and Item3 the creation date.
        /// </summary>
        private readonly List<Tuple<string, DateTime, DateTime>> _dates;
        private readonly VersionSelectionMode _selectionMode;

        public GetVersionBuilder(VersionSelectionMode selectionMode)
        {
            _dates = new List<Tuple<string, DateTime, DateTime>>();
            _selectionMode = selectionMode;
        }

        public void AppendVersion(string name, DateTime effectiveOn, DateTime createdOn)
        {
            _dates.Add(new Tuple<string, DateTime, DateTime>(name, effectiveOn, createdOn));
        }

        public IEnumerable<string> GetVersionNames()
        {
            // This is a lazy projection over the list, so versions appended later also appear when
            // it is enumerated.
            return _dates.Select(d => d.Item1);
        }

        public override string ToString()
        {
            switch (_selectionMode)
            {
                case VersionSelectionMode.UseEffectiveDates:
                    StringBuilder sb = new StringBuilder("_getEffectiveVersionIndex(");
                    sb.Append(string.Join(",", _dates.Select(tuple => tuple.Item2.ToString("#yyyy-MM-dd#"))));
                    sb.Append(")");
                    return sb.ToString();

                case VersionSelectionMode.UseCreatedAndEffectiveDates:
                    StringBuilder sb1 = new StringBuilder("_getEffectiveCreatedVersionIndex(");

                    // Each version contributes two arguments, effective date then creation date,
                    // so n versions produce 2n arguments in one flat list.
                    sb1.Append(string.Join(",", _dates.Select(tuple => tuple.Item2.ToString("#yyyy-MM-dd#") + "," + tuple.Item3.ToString("#yyyy-MM-dd#"))));

                    sb1.Append(")");
                    return sb1.ToString();

                default:
                    // Any other selection mode renders the constant expression "0".
                    return "0";
            }
        }
    }
}
