/*
 * Wraps one MySQL connection per instance and offers SQL helpers, plus static MD5 hashing and
 * layered string encryption. Query helpers come in pairs. The plain form opens the connection and
 * disposes it when done. The "In" form runs on conn as it is, so the caller must call open()
 * before it and close() after it, letting several statements share one open connection.
 * Parameterised helpers bind args in order to @param0, @param1 and so on; the others send the SQL
 * text exactly as given.
 */
using System.Data;
using MySql.Data.MySqlClient;
using System.Text;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Linq;
using System.Collections.Generic;

namespace CommonLib.DataAccessLayer
{
    public class Database
    {
        /// <summary>
        /// Static and shared, so every Database constructed afterwards uses whatever value this
        /// holds at that moment.
        /// </summary>
        public static string connString = "server=db.logbook.example;uid=logbook_user;pwd=<DB_PASSWORD>;database=logbook;charset=utf8;SslMode=none";
        /// <summary>
        /// Created unopened in the constructor; each helper either opens and disposes it itself or
        /// expects the caller to manage it through open() and close().
        /// </summary>
        private MySqlConnection conn;

        public Database()
        {
            conn = new MySqlConnection(connString);
        }

        
        public DataTable queryCommand(string sqlStr, string[] args)
        {

            MySqlCommand cmd = new MySqlCommand(sqlStr);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@param" + i, args[i]);
            }

            // The prefix test ignores case but not leading whitespace, so " SELECT ..." takes the
            // non-query branch and yields null.
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                DataTable resultSet = new DataTable();
                // The using block disposes conn on exit, which closes it even when Fill throws.
                using (conn)
                {
                    open();
                    cmd.Connection = conn;
                    MySqlDataAdapter myAdapter = new MySqlDataAdapter(cmd);
                    myAdapter.Fill(resultSet);
                }
                return resultSet;
            }            
            else
            {
                using (conn)
                {
                    open();
                    cmd.Connection = conn;
                    cmd.ExecuteNonQuery();
                }            
                return null;
            }
        }

        /// <summary>
        /// Same binding and SELECT test as queryCommand, but it neither opens nor closes conn.
        /// Calling it before open() makes the command fail.
        /// </summary>
        public DataTable queryCommandIn(string sqlStr, string[] args)
        {
            MySqlCommand cmd = new MySqlCommand(sqlStr);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@param" + i, args[i]);
            }

            cmd.Connection = conn;
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                MySqlDataAdapter myAdapter = new MySqlDataAdapter(cmd);
                DataTable resultSet = new DataTable();
                myAdapter.Fill(resultSet);
                return resultSet;
            }
            else
            {
                cmd.ExecuteNonQuery();
                return null;
            }
        }
        
        // to be used for UPDATE/INSERT/DELETE commands
        public int nonQueryCommand(string sqlStr, string[] args)
        {
            // ExecuteNonQuery's affected-row count replaces the -1; a failure throws instead of
            // returning -1.
            int affRows = -1;
            MySqlCommand cmd = new MySqlCommand(sqlStr);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@param" + i, args[i]);
            }

            using (conn)
            {
                open();
                cmd.Connection = conn;
                affRows = cmd.ExecuteNonQuery();  
              
            }
            return affRows;
        }

        /// <summary>
        /// Returns the affected-row count on a connection the caller has already opened and will
        /// close.
        /// </summary>
        public int nonQueryCommandIn(string sqlStr, string[] args)
        {
            MySqlCommand cmd = new MySqlCommand(sqlStr);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@param" + i, args[i]);
            }
            cmd.Connection = conn;
            return cmd.ExecuteNonQuery();
        }

        // to be used for INSERT commands
        public int insertCommand(string sqlStr, string[] args)
        {
            // Returns the new row's id. sqlStr must end with ';' so that the appended SELECT runs
            // as a separate statement.
            int insertedId = -1;
            // "INSERT INTO t(a) VALUES(@param0);" becomes "...; SELECT @@Identity;". In MySQL
            // @@IDENTITY is the last auto-increment value generated on this connection, and both
            // statements run in the same session.
            MySqlCommand cmd = new MySqlCommand(sqlStr + " SELECT @@Identity;");
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@param" + i, args[i]);
            }
            using (conn)
            {
                open();
                cmd.Connection = conn;
                // An id beyond the int range makes int.Parse throw OverflowException.
                insertedId = int.Parse(cmd.ExecuteScalar().ToString()); // returns the inserted id

            }
            return insertedId;
        }

        /// <summary>
        /// Same as insertCommand on a connection the caller has already opened.
        /// </summary>
        public int insertCommandIn(string sqlStr, string[] args)
        {
            MySqlCommand cmd = new MySqlCommand(sqlStr + " SELECT @@Identity;");
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@param" + i, args[i]);
            }
            cmd.Connection = conn;
            return int.Parse(cmd.ExecuteScalar().ToString());
        }

        /// <summary>
        /// Returns the first column of the first row as text. It returns null when there are no
        /// rows, and also for statements not starting with SELECT, which are then never executed. A
        /// database NULL becomes an empty string through DBNull.ToString.
        /// </summary>
        public string queryCommandScalar(string sqlStr, string[] args)
        {
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                string result = null;
                MySqlCommand cmd = new MySqlCommand(sqlStr);
                for (int i = 0; i < args.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@param" + i, args[i]);
                }
                using (conn)
                {
                    open();
                    cmd.Connection = conn;
                    var x = cmd.ExecuteScalar();
                    if (x != null)
                        result = x.ToString();
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same as queryCommandScalar but relies on the caller's open() and close().
        /// </summary>
        public string queryCommandScalarIn(string sqlStr, string[] args)
        {
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                string result = null;
                MySqlCommand cmd = new MySqlCommand(sqlStr);
                for (int i = 0; i < args.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@param" + i, args[i]);
                }
                cmd.Connection = conn;
                var x = cmd.ExecuteScalar();
                if (x != null)
                    result = x.ToString();

                return result;
            }
            return null;
        }

        public void insertUpdateDictionary(string tableName, Dictionary<string, object> data, string conditions = null)
        {
            string command = "";

            // Only null selects INSERT; an empty string still takes the UPDATE branch and yields
            // "WHERE ;".
            if (conditions == null) // INSERT case
            {
                string cols = string.Join(",", data.Keys);
                var prefixedNames = from k in data.Keys
                                    select "@" + k;
                string vals = string.Join(",", prefixedNames);
                command = $"INSERT INTO {tableName}({cols}) VALUES({vals});";
            }             
            else // UPDATE case
            {
                var pairs = from kvp in data select kvp.Key + "= @" + kvp.Key;
                string f = string.Join(",", pairs);
                command = $"UPDATE {tableName} SET {f} WHERE {conditions};";
            }

            if (command == "")
                return;

            MySqlCommand cmd = new MySqlCommand(command);
            foreach (var kvp in data)
            {
                // Values keep their runtime types here, unlike the args helpers, which bind every
                // value as a string.
                cmd.Parameters.AddWithValue("@" + kvp.Key, kvp.Value);
            }
            try
            {
                open();
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // Close runs even when the command throws, leaving conn closed for the next
                // caller.
                close();
            }
        }

        /// <summary>
        /// Runs raw SQL text with no parameters, under the same SELECT prefix rule and using-block
        /// disposal as queryCommand.
        /// </summary>
        public DataTable query(string sqlStr)
        {
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                DataTable resultSet = new DataTable();
                using (conn)
                {
                    open();
                    MySqlDataAdapter myAdapter = new MySqlDataAdapter(sqlStr, conn);
                    myAdapter.Fill(resultSet);
                }
                return resultSet;
            }
            else
            {
                using (conn)
                {
                    open();
                    MySqlCommand myCommand = new MySqlCommand(sqlStr, conn);
                    myCommand.ExecuteNonQuery();
                }                
                return null;
            }
        }

        /// <summary>
        /// Raw-SQL counterpart of queryCommandIn; the caller must have opened conn.
        /// </summary>
        public DataTable queryIn(string sqlStr)
        {
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                MySqlDataAdapter myAdapter = new MySqlDataAdapter(sqlStr, conn);
                DataTable resultSet = new DataTable();
                myAdapter.Fill(resultSet);
                return resultSet;
            }
            else
            {
                MySqlCommand myCommand = new MySqlCommand(sqlStr, conn);
                myCommand.ExecuteNonQuery();
                return null;
            }
        }

        /// <summary>
        /// Runs raw SQL and returns the affected-row count, disposing conn afterwards.
        /// </summary>
        public int nonQueryUpdate(string sqlStr)
        {
            int affRows = -1;
            using (conn)
            {
                open();
                MySqlCommand myCommand = new MySqlCommand(sqlStr, conn);
                affRows = myCommand.ExecuteNonQuery();
            }
            return affRows;
        }

        /// <summary>
        /// Raw-SQL affected-row count on a connection opened by the caller.
        /// </summary>
        public int nonQueryUpdateIn(string sqlStr)
        {
            MySqlCommand myCommand = new MySqlCommand(sqlStr, conn);
            return myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Raw-SQL scalar read: null for no rows or for statements not starting with SELECT, and an
        /// empty string for a database NULL.
        /// </summary>
        public string queryScalar(string sqlStr)
        {
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                string result = null;
                using (conn)
                {
                    open();
                    MySqlCommand myCommand = new MySqlCommand(sqlStr, conn);
                    var x = myCommand.ExecuteScalar();
                    if (x != null)
                        result = x.ToString();
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Same as queryScalar on a connection the caller has already opened.
        /// </summary>
        public string queryScalarIn(string sqlStr)
        {
            if (sqlStr.ToUpperInvariant().StartsWith("SELECT") || sqlStr.ToUpperInvariant().StartsWith("(SELECT"))
            {
                string result = null;
                MySqlCommand myCommand = new MySqlCommand(sqlStr, conn);
                var x = myCommand.ExecuteScalar();
                if (x != null)
                    result = x.ToString();

                return result;
            }
            return null;
        }

        public void close()
        {
            conn.Close();
        }

        /// <summary>
        /// Pairs with close() around calls to the "In" helpers. Opening a connection that is
        /// already open throws InvalidOperationException.
        /// </summary>
        public void open()
        {
            conn.Open();
        }

        /// <summary>
        /// Hashes the ASCII bytes of input. Characters outside ASCII become '?', so strings that
        /// differ only there hash the same.
        /// </summary>
        public static string GenerateMd5(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = Encoding.ASCII.GetBytes(input);

            byte[] hashBytes = md5Hasher.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // X2 writes each byte as two uppercase hex digits, for example 10 as "0A", so the
                // 16-byte digest becomes 32 characters.
                sBuilder.Append(hashBytes[i].ToString("X2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        // key material supplied by the caller (all-zero placeholder until it does): 32 bytes of key, 16 bytes of vector
        public static byte[] Key = new byte[32];
        /// <summary>
        /// Key must hold at least 32 bytes and Vector at least 16. Key bytes 24–31 are the DES key
        /// and bytes 16–31 the AES and RC2 key. All of Vector is the AES IV, and its bytes 8–15 are
        /// the DES and RC2 IV. Shorter arrays make Array.Copy throw before the try blocks below.
        /// </summary>
        public static byte[] Vector = new byte[16];

        /// <summary>
        /// Applies four layers, AES, DES, RC2 and AES again. Each layer's bytes are base64-encoded
        /// to become the next layer's text input. Any exception inside the try, including an empty
        /// TextValue rejected by EncryptAes, returns null instead of a string.
        /// </summary>
        public static String EncryptToString(String TextValue)
        {
            Byte[] edesKey = new Byte[8];
            Byte[] erc2Key = new Byte[8];
            Byte[] easeKey = new Byte[16];        
           
            Byte[] encrypted = null;
        
            // These slices must match the ones in DecryptString exactly, or decryption cannot undo
            // the layers.
            System.Array.Copy(Key, 24, edesKey, 0, 8);
            System.Array.Copy(Key, 16, easeKey, 0, 16);
            System.Array.Copy(Vector, 8, erc2Key, 0, 8);

            try
            {                 
                encrypted = EncryptAes(TextValue, easeKey, Vector);
                encrypted = EncryptDes(Convert.ToBase64String(encrypted), edesKey, erc2Key);
                encrypted = EncryptRc2(Convert.ToBase64String(encrypted), easeKey, erc2Key);
                encrypted = EncryptAes(Convert.ToBase64String(encrypted), easeKey, Vector);
            }
            catch (Exception) { return null; }
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Undoes EncryptToString in reverse layer order, decoding base64 before each step. Invalid
        /// base64, a wrong key or a corrupted value returns null.
        /// </summary>
        public static String DecryptString(String EncryptedValue)
        {
            Byte[] desKey = new Byte[8];
            Byte[] rc2Key = new Byte[8];
            Byte[] aseKey = new Byte[16];

            String desaseIVRC2base64String = null;

            System.Array.Copy(Key, 24, desKey, 0, 8);
            System.Array.Copy(Key, 16, aseKey, 0, 16);
            System.Array.Copy(Vector, 8, rc2Key, 0, 8);

            try
            {

                desaseIVRC2base64String = DecryptAes(Convert.FromBase64String(EncryptedValue), aseKey, Vector);
                desaseIVRC2base64String = DecryptRc2(Convert.FromBase64String(desaseIVRC2base64String), aseKey, rc2Key);
                desaseIVRC2base64String = DecryptDes(Convert.FromBase64String(desaseIVRC2base64String), desKey, rc2Key);
                // The innermost AES layer yields the original text, which is returned as is.
                desaseIVRC2base64String = DecryptAes(Convert.FromBase64String(desaseIVRC2base64String), aseKey, Vector);
            }
            catch (Exception) { return null; }
            return desaseIVRC2base64String;
        }


        /// <summary>
        /// The key must be 16, 24 or 32 bytes and the IV 16 bytes; EncryptToString always passes
        /// 16-byte keys. The .NET defaults apply: CBC mode with PKCS7 padding. The IV is not stored
        /// in the output, so DecryptAes needs the same one.
        /// </summary>
        public static byte[] EncryptAes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)

                throw new ArgumentNullException("plainText");

            if (Key == null || Key.Length == 0)

                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)

                throw new ArgumentNullException("Key");

            byte[] encrypted;

            using (AesManaged aesAlg = new AesManaged())
            {

                aesAlg.KeySize = 128;

                aesAlg.Key = Key;

                aesAlg.IV = IV;



                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);



                using (MemoryStream msEncrypt = new MemoryStream())
                {

                    using (CryptoStream csEncrypt =  new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {

                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            // Text is written as UTF-8 through the StreamWriter's default
                            // encoding.
                            swEncrypt.Write(plainText);

                        }

                        // Read only after the writer is disposed, because disposing it flushes the
                        // CryptoStream and writes the final padded block.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            
            return encrypted;

        }



        /// <summary>
        /// Reverses EncryptAes with the same key and IV. A wrong key or IV usually surfaces as a
        /// CryptographicException about padding.
        /// </summary>
        public static string DecryptAes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            if (cipherText == null || cipherText.Length == 0)

                throw new ArgumentNullException("cipherText");

            if (Key == null || Key.Length == 0)

                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)

                throw new ArgumentNullException("Key");

            string plaintext;

            using (AesManaged aesAlg = new AesManaged())
            {

                aesAlg.KeySize = 128;

                aesAlg.Key = Key;

                aesAlg.IV = IV;



                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);



                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {

                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {

                            plaintext = srDecrypt.ReadToEnd();

                        }
                    }
                }
            }


            
            
            return plaintext;
        }

        /// <summary>
        /// DES needs an 8-byte key and an 8-byte IV. The output follows the same write, dispose,
        /// then read order as EncryptAes.
        /// </summary>
        public static byte[] EncryptDes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)

                throw new ArgumentNullException("plainText");

            if (Key == null || Key.Length == 0)

                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)

                throw new ArgumentNullException("Key");


            byte[] encrypted;

            using (DES desAlg = new DESCryptoServiceProvider())
            {
                desAlg.Key = Key;

                desAlg.IV = IV;



                ICryptoTransform encryptor = desAlg.CreateEncryptor(desAlg.Key, desAlg.IV);



                using (MemoryStream msEncrypt = new MemoryStream())
                {

                    using (CryptoStream csEncrypt =  new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {

                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            swEncrypt.Write(plainText);

                        }

                        // Taken after the writer is disposed so that the last padded block is
                        // included.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            
            return encrypted;

        }



        /// <summary>
        /// Reverses EncryptDes. Its key and IV must equal the ones used to encrypt.
        /// </summary>
        public static string DecryptDes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            if (cipherText == null || cipherText.Length == 0)

                throw new ArgumentNullException("cipherText");

            if (Key == null || Key.Length == 0)

                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)

                throw new ArgumentNullException("Key");


            string plaintext = null;

            using (DES desAlg = new DESCryptoServiceProvider())
            {
                desAlg.Key = Key;

                desAlg.IV = IV;



                ICryptoTransform decryptor = desAlg.CreateDecryptor(desAlg.Key, desAlg.IV);



                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {

                    using (CryptoStream csDecrypt =  new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {



                            plaintext = srDecrypt.ReadToEnd();

                        }
                    }
                }
            }

            return plaintext;

        }

        /// <summary>
        /// Here the key is 16 bytes and the IV 8 bytes, since RC2 has a 64-bit block.
        /// </summary>
        public static byte[] EncryptRc2(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)

                throw new ArgumentNullException("plainText");

            if (Key == null || Key.Length == 0)

                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)

                throw new ArgumentNullException("Key");


            byte[] encrypted;

            using (RC2CryptoServiceProvider rc2Alg = new RC2CryptoServiceProvider())
            {

                rc2Alg.Key = Key;

                rc2Alg.IV = IV;



                ICryptoTransform encryptor = rc2Alg.CreateEncryptor(rc2Alg.Key, rc2Alg.IV);



                using (MemoryStream msEncrypt = new MemoryStream())
                {

                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {

                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            swEncrypt.Write(plainText);

                        }

                        // Taken after the writer is disposed, so the final block has been flushed
                        // into msEncrypt.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            
            return encrypted;

        }



        /// <summary>
        /// Reverses EncryptRc2 with the same key and IV and returns the UTF-8 text.
        /// </summary>
        public static string DecryptRc2(byte[] cipherText, byte[] Key, byte[] IV)
        {
            if (cipherText == null || cipherText.Length == 0)

                throw new ArgumentNullException("cipherText");

            if (Key == null || Key.Length == 0)

                throw new ArgumentNullException("Key");

            if (IV == null || IV.Length == 0)

                throw new ArgumentNullException("Key");


            string plaintext = null;

            using (RC2CryptoServiceProvider rc2Alg = new RC2CryptoServiceProvider())
            {
                rc2Alg.Key = Key;

                rc2Alg.IV = IV;



                ICryptoTransform decryptor = rc2Alg.CreateDecryptor(rc2Alg.Key, rc2Alg.IV);



                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {

                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {

                            plaintext = srDecrypt.ReadToEnd();

                        }
                    }
                }
            }

            return plaintext;

        }
    }
}
