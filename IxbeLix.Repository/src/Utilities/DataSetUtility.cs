/*
 * Builds a DataSet from XSD text or a file, then rebuilds its keys and relations from an
 * XmlSchema. Each xs:unique or xs:key becomes a table primary key, and each xs:keyref becomes a
 * DataRelation. Every GetSynthDs overload funnels into one private overload, which reads the
 * schema, decides whether constraints need rebuilding, and may clear read-only flags.
 * FindAndConvert1To1Relationships is a separate pass that turns matching entity fields into single
 * references. Table and column names are matched after any namespace prefix is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ViewsAndControllers;

namespace IxbeLix.Repository.Utilities
{
	[System.Reflection.Obfuscation]
	class DataSetUtility
	{
		private DataSetUtility()
		{
		}

		public static DataSet GetSynthDs(IDataSetSchemaEndPoint sch, ISchemaEndPoint schOverride, string fileXsd)
		{
			return GetSynthDs(null, sch, schOverride, fileXsd, null);
		}

		public static DataSet GetSynthDs(IDataSetSchemaEndPoint sch, string xmlString)
		{
			return GetSynthDs(null, sch, null, null, xmlString);
		}

		/// <summary>
		/// Serializes the schema to XSD text and reads it into a new DataSet, then rebuilds keys
		/// and relations from the same XmlSchema object rather than keeping what the reader
		/// inferred.
		/// </summary>
		internal static DataSet GetSynthDs(XmlSchema xmlSchema)
		{
			using (StringWriter swXsd = new StringWriter())
			{
				using (XmlWriter w = XmlWriter.Create(swXsd))
				{
					XmlSchemaSerializer serializer = new XmlSchemaSerializer();
					serializer.Serialize(w, xmlSchema);
					w.Flush();

					return GetSynthDs(xmlSchema, null, null, null, swXsd.ToString());
				}
			}
		}

		/// <summary>
		/// A relation counts as one-to-one when its child columns are the same column objects as
		/// the child table's whole primary key, in any order. For example, child PK {OrderId} with
		/// relation child columns {OrderId} qualifies, while child PK {OrderId, LineNo} does not.
		/// </summary>
		internal static void FindAndConvert1To1Relationships(DataSet ds, EntityDefsInfo entityDefsInfo)
		{
			foreach (DataRelation r in ds.Relations)
			{
				bool is1To1 = true;
				if (r.ChildColumns.Length == r.ChildTable.PrimaryKey.Length)
				{
					foreach (DataColumn col in r.ChildColumns)
					{
						bool found = false;
						foreach (DataColumn pkCol in r.ChildTable.PrimaryKey)
						{
							if (ReferenceEquals(pkCol, col))
							{
								found = true;
							}
						}
						if (!found)
						{
							is1To1 = false;
						}
					}
				}
				else
				{
					is1To1 = false;
				}

				if (is1To1)
				{
					// find child
					string childRefName = null;
					foreach (EntityDefInfo e in entityDefsInfo.EntityDefInfos)
					{
						if (DataSetUtility.StripNsPrefixIfAny(e.MappedSourceEntityName) == r.ChildTable.TableName)
						{
							childRefName = e.Name;
							break;
						}
					}
					if (childRefName == null)
					{
						throw new RuleException("Did not find 1:1 child '" + r.ChildTable.TableName + "'");
					}

					// find associated parent field
					bool foundParentField = false;
					// Every field of the parent-mapped entity that points at the child entity
					// becomes a non-collection reference, with both its Name and its
					// MappedSourceFieldName set to the child entity's name.
					foreach (EntityDefInfo e in entityDefsInfo.EntityDefInfos)
					{
						if (DataSetUtility.StripNsPrefixIfAny(e.MappedSourceEntityName) == r.ParentTable.TableName)
						{
							// do individual field checks if need be here
							foreach (FieldDefInfo fd in e.Fields)
							{
								if (fd.DataTypeEntityName == childRefName)
								{
									foundParentField = true;
									fd.IsCollection = false;
									fd.Name = childRefName;
									fd.MappedSourceFieldName = childRefName;
								}
							}
						}
					}
					if (!foundParentField)
					{
						throw new RuleException("Did not find 1:1 parent '" + r.ParentTable.TableName + "' : child '" + r.ChildTable.TableName + "' field");
					}
				}
			}
		}

		/// <summary>
		/// When schOverride is given, it replaces sch only as the argument to the cached-controller
		/// lookup; the read-only handling and the error text still use sch.
		/// </summary>
		private static DataSet GetSynthDs(XmlSchema xmlSchema, IDataSetSchemaEndPoint sch, ISchemaEndPoint schOverride, string fileXsd, string xmlString)
		{
			ISchemaEndPoint schemaEndpoint = schOverride;
			if (schOverride == null)
			{
				schemaEndpoint = sch;
			}
			DataSet ds = new DataSet();
			try
			{
				if (fileXsd != null)
				{
					ds.ReadXmlSchema(fileXsd);
				}
				else
				{
					using (XmlReader xr = XmlReader.Create(new StringReader(xmlString)))
					{
						ds.ReadXmlSchema(xr);
					}
				}

				// A caller-supplied XmlSchema always replaces keys and relations. Without one,
				// they are replaced only for an XmlSchemaDef whose DataSet has an unkeyed table or
				// no relation.
				if (xmlSchema != null)
				{
					UpdateDataSetContraintsFromXsd(ds, xmlSchema);
				}
				else
				{
					if ( sch is XmlSchemaDef && !DataSetTablesAllKeyedAndAtLeastOneRelation(ds))
					{
						UpdateDataSetContraintsFromXsd(ds, ((XmlSchemaDef) sch).GetCachedLatestXmlSchemaDefController((XmlSchemaDef)schemaEndpoint));
					}
				}

				// This runs after the constraint rebuild, so it also clears the read-only flag set
				// there on auto-increment columns.
				if (sch != null && sch.IgnoreReadonlySettings)
				{
					foreach (DataTable t in ds.Tables)
					{
						foreach (DataColumn c in t.Columns)
						{
							c.ReadOnly = false;
						}
					}
				}

				return ds;
			}
			catch (Exception e)
			{
				// Any failure, including a RuleException from the constraint steps, is rethrown as
				// a RuleException naming the XSD file or connection and the original exception
				// type.
				string txt;
				if (fileXsd != null)
				{
					txt = "Could not create dataset from xsd '" + fileXsd + "'";
				}
				else if (sch != null)
				{
					txt = "Could not create dataset from xsd stored in DatabaseConnection '" + sch.Name + "'";
				}
				else
				{
					txt = "Could not create dataset from xsd";
				}
				throw new RuleException(txt + ": " + e.Message + " (" + e.GetType().Name + ")");
			}
		}

		public static void UpdateDataSetContraintsFromXsd(DataSet ds, XmlSchemaDefController ctrlr)
		{
			UpdateDataSetContraintsFromXsd(ds, ctrlr.XmlSchema);
		}

		/// <summary>
		/// Drops every relation and foreign-key constraint first, so none of the reader's inferred
		/// links survive, then rebuilds from the global elements only.
		/// </summary>
		private static void UpdateDataSetContraintsFromXsd(DataSet ds, XmlSchema xmlSchema)
		{
			ds.Relations.Clear();

			// remove all foreign key constraints
			foreach (DataTable t in ds.Tables)
			{
				for (int i = t.Constraints.Count - 1; i >= 0; i--)
				{
					if (t.Constraints[i] is ForeignKeyConstraint)
					{
						t.Constraints.RemoveAt(i);
					}
				}
			}

			// first go through all the PKs
			List<object> clist = new List<object>();
			Hashtable pkList = new Hashtable();
			foreach (DictionaryEntry de in xmlSchema.Elements)
			{
				XmlSchemaElement el = de.Value as XmlSchemaElement;
				if (el != null)
				{
					foreach (XmlSchemaObject c in el.Constraints)
					{
						string tblName = el.Name;
						XmlSchemaIdentityConstraint idc = c as XmlSchemaIdentityConstraint;
						if (idc != null)
						{
							tblName = ConstraintInfo.ConvertSelectorToTblName(idc.Selector, tblName);
						}
						clist.Add(new ConstraintInfo(c, tblName));
					}
				}
			}
			// All keys are applied before any keyref, because each keyref finds its parent through
			// pkList by the referenced key's name and pairs its fields with that table's primary
			// key.
			foreach (object c in clist)
			{
				AddSpecifiedPkToDsTable((ConstraintInfo)c, ds, pkList);
			}

			// then go back and do all the FKs
			foreach (object c in clist)
			{
				AddSpecifiedFkToDsTable((ConstraintInfo)c, ds, pkList);
			}

			foreach (DataTable t in ds.Tables)
			{
				foreach (DataColumn c in t.Columns)
				{
					if (c.AutoIncrement)
					{
						c.ReadOnly = true;
					}
				}
			}
		}

		public static bool DataSetTablesAllKeyedAndAtLeastOneRelation(DataSet ds)
		{
			foreach (DataTable tbl in ds.Tables)
			{
				if (tbl.PrimaryKey.Length == 0)
				{
					return false;
				}
			}
			return ds.Relations.Count > 0;
		}


		/// <summary>
		/// Hashtable.Add throws on a repeated name, so two unique or key constraints sharing a name
		/// fail here.
		/// </summary>
		private static void AddSpecifiedPkToDsTable(ConstraintInfo constr, DataSet ds, Hashtable pkList)
		{
			if (constr.Constraint is XmlSchemaUnique)
			{
				XmlSchemaUnique unique = (XmlSchemaUnique)constr.Constraint;
				pkList.Add(unique.Name, constr);
				AddSpecifiedPksToDsTable(constr.ElementName, unique.Selector, unique.Fields, ds);
			}
			else if (constr.Constraint is XmlSchemaKey)
			{
				XmlSchemaKey key = (XmlSchemaKey)constr.Constraint;
				pkList.Add(key.Name, constr);
				AddSpecifiedPksToDsTable(constr.ElementName, key.Selector, key.Fields, ds);
			}
		}

		private static void AddSpecifiedFkToDsTable(ConstraintInfo constr, DataSet ds, Hashtable pkList)
		{
			if (constr.Constraint is XmlSchemaKeyref)
			{
				XmlSchemaKeyref keyRef = (XmlSchemaKeyref)constr.Constraint;
				AddSpecifiedFkToDsTable(constr.ElementName, keyRef, ds, pkList);
			}
		}

		private static void AddSpecifiedPksToDsTable(string elementName, XmlSchemaXPath selector, XmlSchemaObjectCollection fields, DataSet ds)
		{
			string tblName = ConstraintInfo.ConvertSelectorToTblName(selector, elementName);
			tblName = StripNsPrefixIfAny(tblName);

			// lookup corresponding table
			DataTable tbl = ds.Tables[tblName];

			List<DataColumn> cols = new List<DataColumn>();
			foreach (XmlSchemaXPath fld in fields)
			{
				string colName = ConstraintInfo.ConvertXPathFieldName(fld);
				colName = StripNsPrefixIfAny(colName);

				DataColumn col = tbl.Columns[colName];
				if (col == null)
				{
					throw new RuleException("Invalid column name '" + colName + "' on '" + tbl.TableName + "'");
				}
				cols.Add(col);
			}

			// Each call replaces the table's primary key, so when several unique or key
			// constraints select one table, the last one in list order remains.
			tbl.PrimaryKey = cols.ToArray();
		}

		/// <summary>
		/// Removes everything up to and including the first colon: 'tns:Order' gives 'Order',
		/// 'a:b:c' gives 'b:c', and a name without a colon is returned unchanged.
		/// </summary>
		public static string StripNsPrefixIfAny(string nm)
		{
			int i = nm.IndexOf(":");
			if (i < 0)
			{
				return nm;
			}
			return nm.Substring(i + 1);
		}

		/// <summary>
		/// Parent columns are taken by position from the parent table's primary key, so keyref
		/// field i pairs with key column i.
		/// </summary>
		private static void AddSpecifiedFkToDsTable(string elementName, XmlSchemaKeyref keyRef, DataSet ds, Hashtable pkList)
		{
			string tblName = ConstraintInfo.ConvertSelectorToTblName(keyRef.Selector, elementName);
			tblName = StripNsPrefixIfAny(tblName);
			DataTable childTbl = ds.Tables[tblName];

			string parentTblName = ((ConstraintInfo)pkList[keyRef.Refer.Name]).ElementName;
			parentTblName = StripNsPrefixIfAny(parentTblName);
			// lookup corresponding table
			DataTable parentTbl = ds.Tables[parentTblName];

			List<DataColumn> childCols = new List<DataColumn>();
			List<DataColumn> parentCols = new List<DataColumn>();
			for (int i = 0; i < keyRef.Fields.Count; i++)
			{
				XmlSchemaXPath fld = (XmlSchemaXPath)keyRef.Fields[i];
				string colName = ConstraintInfo.ConvertXPathFieldName(fld);
				colName = StripNsPrefixIfAny(colName);

				DataColumn col = childTbl.Columns[colName];
				if (col == null)
				{
					throw new RuleException("Invalid column name '" + colName + "' on '" + childTbl.TableName + "'");
				}
				childCols.Add(col);

				parentCols.Add(parentTbl.PrimaryKey[i]);
			}

			// This overload of DataRelationCollection.Add also creates the matching unique and
			// foreign-key constraints.
			ds.Relations.Add(keyRef.Name,
				parentCols.ToArray(), childCols.ToArray());
		}
	}
}
