/*
 * Two dictionaries keyed by Int16 frame method id and holding IImsFrameMethod values, each
 * wrapping a private Dictionary. Every IDictionary and ICollection member is implemented
 * explicitly and simply forwards to that inner dictionary, so callers of ImsFrameMethXmlData must
 * go through an interface reference. ImsFrameMethXmlData adds FrameMethIdList, a sorted snapshot
 * of the ids. ImsFrameMethodCollection also stores a file path and exposes a few public members,
 * which cast this to the interface and reach the same forwarding code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Agilent.MassSpectrometry.MIDAC;


namespace Agilent.MassSpectrometry.DataAnalysis
{
	namespace IMS
	{
		/// <summary>
		///  This class holds IMS frame methods keyed by their frame
		///  method id.
		/// </summary>
		internal class ImsFrameMethXmlData : IDictionary<Int16, IImsFrameMethod>, IImsFrameMethXmlData
		{
			/// <summary>
			/// Sole store for the entries; every interface member below reads or writes it
			/// directly.
			/// </summary>
			private Dictionary<Int16, IImsFrameMethod> m_dict;
			

			/// <summary>
			///   Default constructor
			/// </summary>
			public ImsFrameMethXmlData ()
			{
				m_dict = new Dictionary<Int16, IImsFrameMethod> ();
			}
	

			#region IDictionary
			/// <summary>
			/// Dictionary.Add throws ArgumentException when the id is already present; use the
			/// indexer setter to replace an existing method.
			/// </summary>
			void IDictionary<Int16, IImsFrameMethod>.Add (Int16 key, IImsFrameMethod value)
			{
				m_dict.Add (key, value);
			}

			bool IDictionary<Int16, IImsFrameMethod>.ContainsKey (Int16 key)
			{
				return m_dict.ContainsKey (key);
			}

			/// <summary>
			/// Returns the inner dictionary's live key view rather than a copy, so later adds or
			/// removes show up in it, and changing the dictionary while enumerating the view fails.
			/// </summary>
			ICollection<Int16> IDictionary<Int16, IImsFrameMethod>.Keys
			{
				get { return m_dict.Keys; }
			}

			// Removes the value with the specified key from the IDictionary<TKey, TValue>.
			bool IDictionary<Int16, IImsFrameMethod>.Remove (Int16 key)
			{
				return m_dict.Remove (key);
			}

			bool IDictionary<Int16, IImsFrameMethod>.TryGetValue(Int16 key, out IImsFrameMethod value)
			{
				// When the id is absent this returns false and sets value to null, the default for
				// the interface type.
				return m_dict.TryGetValue (key, out value);
			}

			ICollection<IImsFrameMethod> IDictionary<Int16, IImsFrameMethod>.Values
			{
				get { return m_dict.Values; }
			}

			IImsFrameMethod IDictionary<Int16, IImsFrameMethod>.this[Int16 key]
			{
				// The getter throws KeyNotFoundException for an unknown id, while the setter adds
				// a new id or overwrites the existing entry without error.
				get { return m_dict[key]; }
				set { m_dict[key] = value; }
			}

			void ICollection<KeyValuePair<short, IImsFrameMethod>>.Add (KeyValuePair<short, IImsFrameMethod> item)
			{
				m_dict.Add (item.Key, item.Value);
			}

			void ICollection<KeyValuePair<short, IImsFrameMethod>>.Clear ()
			{
				m_dict.Clear ();
			}

			bool ICollection<KeyValuePair<short, IImsFrameMethod>>.Contains (KeyValuePair<short, IImsFrameMethod> item)
			{
				// Matches only when the key is present and the stored value equals item.Value
				// under the default equality comparer, so an equal id holding a different method
				// object does not count.
				return ((ICollection<KeyValuePair<short, IImsFrameMethod>>)m_dict).Contains (item);
			}

			void ICollection<KeyValuePair<short, IImsFrameMethod>>.CopyTo (KeyValuePair<short, IImsFrameMethod>[] array, int arrayIndex)
			{
				((ICollection<KeyValuePair<short, IImsFrameMethod>>)m_dict).CopyTo (array, arrayIndex);
			}

			int ICollection<KeyValuePair<short, IImsFrameMethod>>.Count
			{
				get { return m_dict.Count; }
			}

			bool ICollection<KeyValuePair<short, IImsFrameMethod>>.IsReadOnly
			{
				get { return false; }
			}

			bool ICollection<KeyValuePair<short, IImsFrameMethod>>.Remove (KeyValuePair<short, IImsFrameMethod> item)
			{
				// Removes the entry only if both id and value match; a matching id with another
				// value leaves the dictionary unchanged and returns false.
				return ((ICollection<KeyValuePair<short, IImsFrameMethod>>)m_dict).Remove (item);
			}

			IEnumerator<KeyValuePair<short, IImsFrameMethod>> IEnumerable<KeyValuePair<short, IImsFrameMethod>>.GetEnumerator ()
			{
				// Dictionary enumeration order is not key order, so consumers needing ordered ids
				// should use FrameMethIdList.
				return m_dict.GetEnumerator ();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
			{
				return ((System.Collections.IEnumerable)m_dict).GetEnumerator ();
			}

			#endregion IDictionary


			#region IImsFrameMethXmlData

			List<Int16> IImsFrameMethXmlData.FrameMethIdList
			{
				// Builds a new list on each read, so callers may change it without touching the
				// dictionary; an empty dictionary yields an empty list, never null.
				get {
					List<Int16> lstKeys = new List<short> ();

					// List necessary for output of methods which doesn't have an Xml branch.
					if (m_dict.Count > 0) {
						foreach (KeyValuePair<short, IImsFrameMethod> pair in m_dict) {
							lstKeys.Add (pair.Key);
						}
						// Sorting gives ascending ids regardless of insertion order, e.g. ids
						// added as 3, 1, 2 come out as 1, 2, 3.
						lstKeys.Sort ();
					}
					return lstKeys;
				}
			}

			#endregion IImsFrameMethXmlData
		}
	
	
	
		/// <summary>
		///  This class and supporting interfaces has been designed to implement
		///  a dictionary useful for Ims Frame method management.  Note that 
		///  these are for now (9/2014) (pseudo-)generic and not specific to
		///  IMS BA's and usage.
		/// </summary>
		internal class ImsFrameMethodCollection : IDictionary<Int16, IImsFrameMethod>
		{
			private string m_filePath;
			private Dictionary<Int16, IImsFrameMethod> m_dict;



			/// <summary>
			///    Constructor taking the file path associated with the
			///    collection.
			/// </summary>
			public ImsFrameMethodCollection (string filePath)
			{
				// Starts empty; nothing is loaded here, so entries must be added after
				// construction.
				m_dict = new Dictionary<Int16, IImsFrameMethod> ();
				m_filePath = filePath;
			}

			#region defined methods

			/// <summary>
			/// Casting this to the interface routes the call to the explicit ICollection
			/// implementation, which returns m_dict.Count.
			/// </summary>
			public int Count { get { return ((ICollection<KeyValuePair<short, IImsFrameMethod>>)this).Count; } }

			/// <summary>
			/// Public indexer sharing the explicit implementation, so an unknown id throws on get
			/// and set replaces any existing entry.
			/// </summary>
			public IImsFrameMethod this [Int16 key]
			{
				get { return ((IDictionary<Int16, IImsFrameMethod>)this) [key]; }
				set { ((IDictionary<Int16, IImsFrameMethod>)this) [key] = value; }
			}

			/// <summary>
			/// Same live key view as the interface property, not a snapshot.
			/// </summary>
			public ICollection<Int16> Keys {
			    get { return ((IDictionary<Int16, IImsFrameMethod>)this).Keys; }
			}

			public ICollection<IImsFrameMethod> Values {
			    get { return ((IDictionary<Int16, IImsFrameMethod>)this).Values; }
			}

			public bool ContainsKey (Int16 key)
			{
			    return ((IDictionary<Int16, IImsFrameMethod>)this).ContainsKey (key);
			}

			/// <summary>
			/// Forwards to the explicit Add, so a duplicate id throws ArgumentException just as it
			/// does through the interface.
			/// </summary>
			public void Add (Int16 key, IImsFrameMethod value)
			{
				((IDictionary<Int16, IImsFrameMethod>)this).Add (key, value);
			}

			#endregion defined methods


			#region IDictionary
			void IDictionary<Int16, IImsFrameMethod>.Add (Int16 key, IImsFrameMethod value)
			{
				m_dict.Add (key, value);
			}

			bool IDictionary<Int16, IImsFrameMethod>.ContainsKey (Int16 key)
			{
				return m_dict.ContainsKey (key);
			}

			ICollection<Int16> IDictionary<Int16, IImsFrameMethod>.Keys
			{
				get { return m_dict.Keys; }
			}

			// Removes the value with the specified key from the IDictionary<TKey, TValue>.
			bool IDictionary<Int16, IImsFrameMethod>.Remove (Int16 key)
			{
				return m_dict.Remove (key);
			}

			bool IDictionary<Int16, IImsFrameMethod>.TryGetValue(Int16 key, out IImsFrameMethod value)
			{
				return m_dict.TryGetValue (key, out value);
			}

			ICollection<IImsFrameMethod> IDictionary<Int16, IImsFrameMethod>.Values
			{
				get { return m_dict.Values; }
			}

			IImsFrameMethod IDictionary<Int16, IImsFrameMethod>.this [Int16 key]
			{
				get { return m_dict[key]; }
				set { m_dict[key] = value; }
			}

			void ICollection<KeyValuePair<short, IImsFrameMethod>>.Add (KeyValuePair<short, IImsFrameMethod> item)
			{
				m_dict.Add (item.Key, item.Value);
			}

			void ICollection<KeyValuePair<short, IImsFrameMethod>>.Clear ()
			{
				m_dict.Clear ();
			}

			bool ICollection<KeyValuePair<short, IImsFrameMethod>>.Contains (KeyValuePair<short, IImsFrameMethod> item)
			{
				return ((ICollection<KeyValuePair<short, IImsFrameMethod>>)m_dict).Contains (item);
			}

			void ICollection<KeyValuePair<short, IImsFrameMethod>>.CopyTo (KeyValuePair<short, IImsFrameMethod>[] array, int arrayIndex)
			{
				((ICollection<KeyValuePair<short, IImsFrameMethod>>)m_dict).CopyTo (array, arrayIndex);
			}

			int ICollection<KeyValuePair<short, IImsFrameMethod>>.Count
			{
				get { return m_dict.Count; }
			}

			bool ICollection<KeyValuePair<short, IImsFrameMethod>>.IsReadOnly
			{
				get { return false; }
			}

			bool ICollection<KeyValuePair<short, IImsFrameMethod>>.Remove (KeyValuePair<short, IImsFrameMethod> item)
			{
				// Like Contains, this compares the value as well as the key before removing.
				return ((ICollection<KeyValuePair<short, IImsFrameMethod>>)m_dict).Remove (item);
			}

			IEnumerator<KeyValuePair<short, IImsFrameMethod>> IEnumerable<KeyValuePair<short, IImsFrameMethod>>.GetEnumerator ()
			{
				return m_dict.GetEnumerator ();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
			{
				// Non-generic enumeration yields boxed KeyValuePair entries from the inner
				// dictionary.
				return ((System.Collections.IEnumerable)m_dict).GetEnumerator ();
			}
			#endregion IDictionary
		}
	}
}
