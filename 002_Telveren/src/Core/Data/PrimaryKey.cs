/*
 * Identifies a persistent row, either through a wrapped persistent object or through an explicit
 * column-to-value dictionary, and turns that identity into a SQL WHERE clause. Equality, hashing
 * and the == and != operators all compare through Where. The exception is an object still waiting
 * for a generated key, which compares by reference. ToSql renders each key value as a SQL literal
 * for that clause.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Telveren.Core.Data
{
    public class PrimaryKey
    {
        /// <summary>
        /// Each instance uses one source: the object constructor fills m_Obj and m_MyType, while
        /// the dictionary constructor fills only m_Keys and leaves m_MyType null.
        /// </summary>
        private IPersistent m_Obj = null;
        private System.Type m_MyType = null;
        private Dictionary<string, object> m_Keys = null;

        public PrimaryKey(PersistentObject obj)
        {
            m_Obj = obj;
            m_MyType = obj.GetType();
        }

        public PrimaryKey(Dictionary<string, object> keys)
        {
            m_Keys = keys;
        }

        public string Where
        {
            get
            {
                string strWhere = "";
                if (m_Keys != null)
                {
                    // Joins each pair as column = literal with AND, in the dictionary's
                    // enumeration order; for example {Id: 5, Name: "x"} gives Id = 5 AND Name =
                    // 'x'.
                    foreach(KeyValuePair<string, object> element in m_Keys)
                    {
                        if (strWhere != "")
                        {
                            strWhere += " AND ";
                        }
                        strWhere += element.Key + " = " + ToSql(element.Value);
                    }
                }
                else
                {
                    strWhere = m_Obj.PrimaryWhere;
                }

                return strWhere;
            }
        }

        /// <summary>
        /// Picks the literal form by runtime type; bool is tested before the numeric types, and
        /// anything not matched falls back to its ToString in quotes.
        /// </summary>
        public static string ToSql(object o)
        {
            if (o == null || o is System.DBNull)
            {
                return "NULL";
            }
            else if (o is byte[])
            {
                // Byte arrays become a hex literal: {0x0A, 0xFF} gives 0x0aff.
                byte[] data = (byte[])o;

                System.Text.StringBuilder result = new System.Text.StringBuilder(data.Length * 2);
                foreach (byte b in data)
                {
                    result.AppendFormat("{0:x2}", b);
                }

                string strResult = "0x" + result.ToString();

                return strResult;
            }
            else if (o is bool)
            {
                return ((bool)o) ? "1" : "0";
            }
            else if (o is double || o is decimal || o is float)
            {
                return o.ToString().Replace(',', '.');
            }
            else if (o is int || o is long || o is short)
            {
                return o.ToString();
            }
            else if (o.GetType().IsEnum)
            {
                return ((int)o).ToString();
            }
            else if (o is string)
            {
                // Backslashes are doubled before quotes, so O'Brien becomes 'O''Brien'.
                return "'" + ((string)o).Replace("\\", "\\\\").Replace("'", "''") + "'";
            }
            else
            {
                return "'" + o.ToString() + "'";
            }
        }
        
        public override bool Equals(object obj)
        {
            bool bResult = true;

            if (obj == null)
            {
                bResult = false;
            }
            else
            {
                Type tcheck = obj.GetType();

                // An object whose key is still to be generated has no usable WHERE yet. It
                // therefore matches only itself by reference, or a PrimaryKey only when that is
                // this very instance.
                if (m_Obj != null && !m_Obj.IsInitialized && m_Obj.HasGeneratedValue)
                {
                    bool isPersistent = m_Obj.IsPersistent;
                    if (m_Obj.HasGeneratedValue)
                    {
                        if (obj is Telveren.Core.Data.PersistentObject)
                        {
                            return m_Obj == obj;
                        }
                        else if (obj is PrimaryKey)
                        {
                            return (object)this == obj;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (obj is Telveren.Core.Data.IPersistent)
                    {
                        // A dictionary-built key has a null m_MyType, so it never matches an
                        // IPersistent object here.
                        return tcheck == m_MyType && Where == ((Telveren.Core.Data.IPersistent)obj).PrimaryWhere;
                    }
                    else if (tcheck == typeof(PersistentObject))
                    {
                        if (tcheck == m_MyType)
                        {
                            return Where == ((Telveren.Core.Data.PersistentObject)obj).PrimaryWhere;
                        }
                    }
                    else if (tcheck == typeof(PrimaryKey))
                    {
                        // Two keys match only when their WHERE strings are identical, column order
                        // included.
                        return Where == ((PrimaryKey)obj).Where;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return bResult;
        }

        public override int GetHashCode()
        {
            // Hashing the WHERE text keeps hashing consistent with the Where-based comparisons in
            // Equals.
            return Where.GetHashCode();
        }

        public static bool operator ==(PrimaryKey o1, object o2)
        {
            // The cast to object avoids calling this overloaded operator recursively; a null left
            // side equals only null.
            if ((object)o1 == null)
            {
                return o2 == null;
            }
            return o1.Equals(o2);
        }

        public static bool operator !=(PrimaryKey o1, object o2)
        {
            if ((object)o1 == null)
            {
                return o2 != null;
            }
            return !o1.Equals(o2);
        }
    }
}
