/*
 * Looks up XSD particles by qualified name, choosing a strategy once in the constructor. If all
 * names are distinct, it keeps a plain dictionary, and TryGetValue returns the same particle on
 * every call. Once a name repeats, it switches to per-name lists with a read cursor, and
 * TryGetValue then hands out each particle with that name once, in input order, and returns false
 * when they are used up. Lookups in that second mode change the instance's state.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	internal sealed class XsdParticleDictionary
	{
		private readonly Dictionary<XmlQualifiedName, XsdParticle> _dictionary;
		private readonly Dictionary<XmlQualifiedName, Tuple<List<XsdParticle>, int>> _duplicates;
		public readonly TryGetValueDelegate<XmlQualifiedName, XsdParticle, bool> TryGetValue;
		public static readonly XsdParticleDictionary Empty = new XsdParticleDictionary(new XsdModelGroup().Particles);

		public XsdParticleDictionary(IEnumerable<XsdParticle> particles)
		{
			Dictionary<XmlQualifiedName, XsdParticle> dictionary = new Dictionary<XmlQualifiedName, XsdParticle>();
			bool flag = true;
			foreach (XsdParticle particle in particles)
			{
				if (flag)
				{
					if (!dictionary.ContainsKey(particle.QualifiedName))
					{
						dictionary.Add(particle.QualifiedName, particle);
						continue;
					}

					// This is the first repeat: existing entries are copied into one-element lists
					// with cursor 0, and control falls through so the current particle is appended
					// below. For example, names x, y, x give x → [first, third] and y → [second].
					_duplicates = new Dictionary<XmlQualifiedName, Tuple<List<XsdParticle>, int>>();
					foreach (KeyValuePair<XmlQualifiedName, XsdParticle> kv in dictionary)
					{
						Tuple<List<XsdParticle>, int> tuple = new Tuple<List<XsdParticle>, int>(new List<XsdParticle>(), 0);
						tuple.Item1.Add(kv.Value);
						_duplicates[kv.Key] = tuple;
					}

					flag = false;
				}

				Tuple<List<XsdParticle>, int> enumerator;
				if (_duplicates.TryGetValue(particle.QualifiedName, out enumerator))
				{
					enumerator.Item1.Add(particle);
				}
				else
				{
					_duplicates.Add(particle.QualifiedName, new Tuple<List<XsdParticle>, int>(new List<XsdParticle>(new[] { particle }), 0));
				}
			}

			// _duplicates stays null only when no name repeated; otherwise _dictionary is never
			// assigned.
			if (_duplicates == null)
			{
				_dictionary = dictionary;
				TryGetValue = TryGetNoNulls;
			}
			else
			{
				TryGetValue = TryGetEachNonNullOnce;
			}
		}

		private bool TryGetNoNulls(XmlQualifiedName qname, out XsdParticle particle)
		{
			return _dictionary.TryGetValue(qname, out particle);
		}

		/// <summary>
		/// Returns the particle at the cursor and stores a new Tuple with the cursor one higher,
		/// because Tuple items are read-only. With x → [A, C], successive calls give A, then C,
		/// then false; an unknown name gives false and null.
		/// </summary>
		private bool TryGetEachNonNullOnce(XmlQualifiedName qname, out XsdParticle particle)
		{
			Tuple<List<XsdParticle>, int> enumerator;
			if (_duplicates.TryGetValue(qname, out enumerator))
			{
				if (enumerator.Item2 < enumerator.Item1.Count)
				{
					particle = enumerator.Item1[enumerator.Item2];
					enumerator = new Tuple<List<XsdParticle>, int>(enumerator.Item1, enumerator.Item2 + 1);
					_duplicates[qname] = enumerator;
					return true;
				}
			}

			particle = null;
			return false;
		}

		public delegate TResult TryGetValueDelegate<in TKey, TValue, out TResult>(TKey ket, out TValue value);
	}
}
