/*
 * Rewrites stored encrypted values from an old key to a new key as batched SQL, and registers this
 * SQL Server source's parameters. Each nested reader is given the keys and the owning source
 * through its public fields before use. Its read method takes one data record and a row index. It
 * re-encrypts that row's values, then adds index-numbered parameters to a shared list and one
 * index-numbered statement to a shared StringBuilder. The caller can then run all rows together.
 * Selectors pairs static delegate fields with instance methods of matching signatures, reachable
 * through its single Instance.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using BatchActions;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.Utils;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Security;
    using System.Security.Permissions;
    using System.Text;
    using System.Xml.Serialization;

    public partial class SQLServerConnectionDataSource : SqlStorageBase
    {
        /// <summary>
        /// Both arguments go into a format template from the string table. If the template lacks a
        /// placeholder, that argument is dropped from the result.
        /// </summary>
        internal string FormatPath(string first, string second)
        {
            return string.Format(StringTable.GetString(858426), first, second);
        }

        public string WebAppPhysicalPath { get; set; }

        /// <summary>
        /// Registers 25 parameters in this fixed order. Every call passes the same trailing
        /// arguments, true and null, so the entries differ only by their string-table name.
        /// </summary>
        protected override void RegisterColumns()
        {
            this.AddDataSourceParameter(StringTable.GetString(821650), true, null);
            this.AddDataSourceParameter(StringTable.GetString(823524), true, null);
            this.AddDataSourceParameter(StringTable.GetString(827154), true, null);
            this.AddDataSourceParameter(StringTable.GetString(831336), true, null);
            this.AddDataSourceParameter(StringTable.GetString(831782), true, null);
            this.AddDataSourceParameter(StringTable.GetString(832232), true, null);
            this.AddDataSourceParameter(StringTable.GetString(832698), true, null);
            this.AddDataSourceParameter(StringTable.GetString(833148), true, null);
            this.AddDataSourceParameter(StringTable.GetString(833582), true, null);
            this.AddDataSourceParameter(StringTable.GetString(834048), true, null);
            this.AddDataSourceParameter(StringTable.GetString(834506), true, null);
            this.AddDataSourceParameter(StringTable.GetString(834948), true, null);
            this.AddDataSourceParameter(StringTable.GetString(835348), true, null);
            this.AddDataSourceParameter(StringTable.GetString(835728), true, null);
            this.AddDataSourceParameter(StringTable.GetString(836130), true, null);
            this.AddDataSourceParameter(StringTable.GetString(836556), true, null);
            this.AddDataSourceParameter(StringTable.GetString(836776), true, null);
            this.AddDataSourceParameter(StringTable.GetString(837102), true, null);
            this.AddDataSourceParameter(StringTable.GetString(837452), true, null);
            this.AddDataSourceParameter(StringTable.GetString(837830), true, null);
            this.AddDataSourceParameter(StringTable.GetString(838172), true, null);
            this.AddDataSourceParameter(StringTable.GetString(838510), true, null);
            this.AddDataSourceParameter(StringTable.GetString(838758), true, null);
            this.AddDataSourceParameter(StringTable.GetString(839056), true, null);
            this.AddDataSourceParameter(StringTable.GetString(839356), true, null);
        }

        /// <summary>
        /// The delegate fields are not assigned here. Each one's signature matches one instance
        /// method: GetRowKey, CombinePair and GetEntityName.
        /// </summary>
        [Serializable]
        private sealed class Selectors
        {
            public static Func<DataRow, string> RowKeySelector;
            public static Func<string, string, string> PathJoiner;
            public static Func<RepositoryEntity, string> EntityNameSelector;
            public static readonly Selectors Instance = new Selectors();

            internal string GetRowKey(DataRow row)
            {
                // The key is the first column by position, not by name. A database null stored
                // there is DBNull, whose ToString gives an empty string rather than throwing.
                return row[0].ToString();
            }

            internal string CombinePair(string first, string second)
            {
                // Concatenation treats a null side as empty. For example, "a" and null give "a"
                // followed by the separator.
                return first + StringTable.GetString(989823) + second;
            }

            internal string GetEntityName(RepositoryEntity entity)
            {
                // A null entity throws NullReferenceException here.
                return entity.Name;
            }
        }

        /// <summary>
        /// OldKey, NewKey and Owner must all be set before ReadEncryptedBytes is called. Owner is
        /// used only to create the parameters.
        /// </summary>
        private sealed class BinaryRecordReader
        {
            public byte[] OldKey;
            public byte[] NewKey;
            public SQLServerConnectionDataSource Owner;

            /// <summary>
            /// Columns are found by name on each call, so a record without them throws. The index
            /// is part of every parameter name and of the statement. Each row in one batch
            /// therefore needs its own index, e.g. 3 yields names built from 3, to avoid name
            /// clashes. On false nothing is added, so the SQL text and the parameter list stay
            /// matched.
            /// </summary>
            internal bool ReadEncryptedBytes(IDataRecord record, int index, StringBuilder sql, List<IDbDataParameter> parameters)
            {
                int idOrdinal = record.GetOrdinal(StringTable.GetString(32936));
                int dataOrdinal = record.GetOrdinal(StringTable.GetString(989846));
                // GetGuid throws if the id column holds a database null or a non-Guid value, which
                // aborts the whole call instead of returning false.
                Guid id = record.GetGuid(idOrdinal);
                // The stored bytes are decrypted with OldKey and encrypted again with NewKey. An
                // empty or failed round trip is treated as an unusable row rather than written
                // back.
                byte[] data = CryptoUtils.Encrypt(CryptoUtils.Decrypt(record.GetValue(dataOrdinal) as byte[], this.OldKey), this.NewKey);
                if (ArrayUtils.IsNullOrEmpty(data))
                {
                    ErrorLogger.LogError(StringTable.GetString(989873) + id);
                    return false;
                }

                // Both parameters are added only after the re-encrypted data proves non-empty. The
                // statement line follows them.
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(989986), index), data));
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990021), index), id));
                sql.AppendLine(string.Format(StringTable.GetString(990034), index));
                return true;
            }
        }

        /// <summary>
        /// Same contract as BinaryRecordReader, but it works on a serialized token object whose
        /// session key is stored as hex.
        /// </summary>
        private sealed class TokenInfoRecordReader
        {
            public byte[] OldKey;
            public byte[] NewKey;
            public SQLServerConnectionDataSource Owner;

            /// <summary>
            /// Three columns are read by name: a name string, a date and the serialized token text.
            /// GetString and GetDateTime throw on database nulls, so such rows abort rather than
            /// return false.
            /// </summary>
            internal bool ReadTokenInfo(IDataRecord record, int index, StringBuilder sql, List<IDbDataParameter> parameters)
            {
                int nameOrdinal = record.GetOrdinal(StringTable.GetString(889377));
                int dateOrdinal = record.GetOrdinal(StringTable.GetString(421011));
                int dataOrdinal = record.GetOrdinal(StringTable.GetString(990212));
                string name = record.GetString(nameOrdinal);
                DateTime date = record.GetDateTime(dateOrdinal);
                // A token text that cannot be loaded yields null. The row is then skipped with a
                // log entry naming the row.
                RDMOTokenInfoEntity tokenInfo = SerializationUtils.LoadObjectFromString<RDMOTokenInfoEntity>(record.GetString(dataOrdinal), false);
                if (tokenInfo == null)
                {
                    ErrorLogger.LogError(StringTable.GetString(990231) + name);
                    return false;
                }

                // The session key is kept as a hex string, so it is converted to bytes, decrypted,
                // encrypted again and converted back to hex before the object is serialized again.
                // Only this field changes; the rest of the token object is written back as loaded.
                // An empty or failed round trip skips the row like an unloadable token.
                byte[] sessionKey = CryptoUtils.Encrypt(CryptoUtils.Decrypt(StringUtils.HexStringToByteArray(tokenInfo.SafeSessionKey), this.OldKey), this.NewKey);
                if (ArrayUtils.IsNullOrEmpty(sessionKey))
                {
                    ErrorLogger.LogError(StringTable.GetString(990231) + name);
                    // This is the same message as the load failure, so the log does not show which
                    // step failed.
                    return false;
                }

                tokenInfo.SafeSessionKey = StringUtils.ByteArrayToHexString(sessionKey);
                string serialized = SerializationUtils.SaveObjectToString(tokenInfo);
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990365), index), serialized));
                // The date is written back exactly as read. Only the serialized text is new.
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990392), index), date));
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990425), index), name));
                sql.AppendLine(string.Format(StringTable.GetString(990450), index));
                return true;
            }
        }

        /// <summary>
        /// Unlike the byte readers, the keys here are strings and are handed to
        /// Owner.ReencryptString.
        /// </summary>
        private sealed class EncryptedStringRecordReader
        {
            public SQLServerConnectionDataSource Owner;
            public string OldKey;
            public string NewKey;

            /// <summary>
            /// Always returns true, so every row adds three parameters and one statement even when
            /// nothing was re-encrypted.
            /// </summary>
            internal bool ReadEncryptedStrings(IDataRecord record, int index, StringBuilder sql, List<IDbDataParameter> parameters)
            {
                int idOrdinal = record.GetOrdinal(StringTable.GetString(32936));
                int firstOrdinal = record.GetOrdinal(StringTable.GetString(990716));
                int secondOrdinal = record.GetOrdinal(StringTable.GetString(990751));
                Guid id = record.GetGuid(idOrdinal);
                string first = string.Empty;
                // The initial empty string is always replaced. Any exception from the read, such
                // as from a database null, leaves null instead of failing the row.
                try
                {
                    first = record.GetString(firstOrdinal);
                }
                catch (Exception)
                {
                    first = null;
                }

                string second = string.Empty;
                try
                {
                    second = record.GetString(secondOrdinal);
                }
                catch (Exception)
                {
                    second = null;
                }

                // Null or empty values skip re-encryption and are written as null, so an empty
                // string becomes a database null. Whatever ReencryptString returns is passed on
                // unchecked.
                string reencryptedFirst = !string.IsNullOrEmpty(first) ? this.Owner.ReencryptString(first, this.OldKey, this.NewKey) : null;
                string reencryptedSecond = !string.IsNullOrEmpty(second) ? this.Owner.ReencryptString(second, this.OldKey, this.NewKey) : null;
                // The id parameter name uses the same string-table template as in
                // BinaryRecordReader, so both produce the same name for a given index.
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990021), index), id));
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990778), index), reencryptedFirst));
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990821), index), reencryptedSecond));
                sql.AppendLine(string.Format(StringTable.GetString(990856), index));
                return true;
            }
        }

        /// <summary>
        /// Follows EncryptedStringRecordReader for a single value column. It uses the same column
        /// name and value-parameter template but a different statement template.
        /// </summary>
        private sealed class SingleStringRecordReader
        {
            public SQLServerConnectionDataSource Owner;
            public string OldKey;
            public string NewKey;

            internal bool ReadEncryptedString(IDataRecord record, int index, StringBuilder sql, List<IDbDataParameter> parameters)
            {
                int idOrdinal = record.GetOrdinal(StringTable.GetString(32936));
                int valueOrdinal = record.GetOrdinal(StringTable.GetString(990716));
                Guid id = record.GetGuid(idOrdinal);
                string value = string.Empty;
                try
                {
                    value = record.GetString(valueOrdinal);
                }
                catch (Exception)
                {
                    value = null;
                }

                // As in the two-column reader, null, empty or unreadable values are written as
                // null without calling ReencryptString.
                string reencrypted = !string.IsNullOrEmpty(value) ? this.Owner.ReencryptString(value, this.OldKey, this.NewKey) : null;
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990021), index), id));
                parameters.Add(this.Owner.CreateParameter(string.Format(StringTable.GetString(990778), index), reencrypted));
                sql.AppendLine(string.Format(StringTable.GetString(991450), index));
                return true;
            }
        }
    }
}
