/*
 * Maps identifier text to one shared Variable per distinct spelling, and seeds the table with
 * keyword spellings and their Lexicon kinds, so a later lookup of a keyword's text returns that
 * keyword's Variable. Each Intern builds a KeySlice over the characters, hashes it to one of the
 * fixed buckets, and searches that bucket's tree of entries, which is ordered by length and then
 * by character code. On a miss it creates the Variable and adds it to the same bucket. Both Find
 * and Add make the touched entry the bucket root and call Splay on it.
 */
using System;
using System.Text;

namespace CodeParsing
{
    internal sealed class KeywordTable
    {
        /// <summary>
        /// Hash reduces every key modulo this count, so bucket indices run from 0 to 508 and the
        /// array never grows.
        /// </summary>
        private const uint BucketCount = 509u;

        /// <summary>
        /// Starts at zero and is changed only by Version.
        /// </summary>
        private int uniqueCounter;
        /// <summary>
        /// A slot stays null until the first key hashing to that index is interned.
        /// </summary>
        private Bucket[] buckets = new Bucket[BucketCount];

        /// <summary>
        /// Registers the core keywords and literal words unconditionally, and the flag adds the
        /// extra reserved words among them. Every call goes through the same Intern path as
        /// identifiers, so each spelling is stored once and keeps the kind given at its first
        /// interning.
        /// </summary>
        public KeywordTable(bool includeFutureReservedWords)
        {
            Intern("break", Lexicon.Kind.Break);
            Intern("case", Lexicon.Kind.Case);
            Intern("catch", Lexicon.Kind.Catch);
            Intern("continue", Lexicon.Kind.Continue);
            Intern("default", Lexicon.Kind.Default);
            Intern("delete", Lexicon.Kind.Delete);
            Intern("do", Lexicon.Kind.Do);
            Intern("else", Lexicon.Kind.Else);
            Intern("finally", Lexicon.Kind.Finally);
            Intern("for", Lexicon.Kind.For);
            Intern("function", Lexicon.Kind.Function);
            Intern("if", Lexicon.Kind.If);
            Intern("in", Lexicon.Kind.In);
            Intern("instanceof", Lexicon.Kind.InstanceOf);
            Intern("new", Lexicon.Kind.New);
            Intern("return", Lexicon.Kind.Return);
            Intern("switch", Lexicon.Kind.Switch);
            Intern("this", Lexicon.Kind.This);
            Intern("throw", Lexicon.Kind.Throw);
            Intern("try", Lexicon.Kind.Try);
            Intern("typeof", Lexicon.Kind.TypeOf);
            Intern("var", Lexicon.Kind.Var);
            Intern("void", Lexicon.Kind.Void);
            Intern("while", Lexicon.Kind.While);
            Intern("with", Lexicon.Kind.With);
            if (includeFutureReservedWords)
            {
                Intern("abstract", Lexicon.Kind.Abstract);
                Intern("boolean", Lexicon.Kind.Boolean);
                Intern("byte", Lexicon.Kind.Byte);
                Intern("char", Lexicon.Kind.Char);
            }
            Intern("class", Lexicon.Kind.Class);
            Intern("const", Lexicon.Kind.Const);
            Intern("debugger", Lexicon.Kind.Debugger);
            if (includeFutureReservedWords)
            {
                Intern("double", Lexicon.Kind.Double);
            }
            Intern("enum", Lexicon.Kind.Enum);
            Intern("export", Lexicon.Kind.Export);
            Intern("extends", Lexicon.Kind.Extends);
            if (includeFutureReservedWords)
            {
                Intern("final", Lexicon.Kind.Final);
                Intern("float", Lexicon.Kind.Float);
                Intern("goto", Lexicon.Kind.GoTo);
                Intern("implements", Lexicon.Kind.Implements);
            }
            Intern("import", Lexicon.Kind.Import);
            if (includeFutureReservedWords)
            {
                Intern("int", Lexicon.Kind.Int);
                Intern("interface", Lexicon.Kind.Interface);
                Intern("long", Lexicon.Kind.Long);
                Intern("native", Lexicon.Kind.Native);
                Intern("package", Lexicon.Kind.Package);
                Intern("private", Lexicon.Kind.Private);
                Intern("protected", Lexicon.Kind.Protected);
                Intern("public", Lexicon.Kind.Public);
                Intern("short", Lexicon.Kind.Short);
                Intern("static", Lexicon.Kind.Static);
            }
            Intern("super", Lexicon.Kind.Super);
            if (includeFutureReservedWords)
            {
                Intern("synchronized", Lexicon.Kind.Synchronized);
                Intern("throws", Lexicon.Kind.Throws);
                Intern("transient", Lexicon.Kind.Transient);
                Intern("volatile", Lexicon.Kind.Volatile);
            }
            Intern("null", Lexicon.Kind.Null);
            Intern("true", Lexicon.Kind.True);
            Intern("false", Lexicon.Kind.False);
        }

        /// <summary>
        /// Increments before returning, so the first call returns 1 and each later call returns one
        /// more. The count belongs to this table instance.
        /// </summary>
        public int Version()
        {
            uniqueCounter++;
            return uniqueCounter;
        }

        /// <summary>
        /// Shift-and-add hash over the slice's characters that folds any bits reaching the top
        /// nibble back down, keeping the value below 2^28 before the final modulo. Example for
        /// "do": 'd' gives 100, then (100 &lt;&lt; 4) + 111 = 1711, and 1711 % 509 = 184.
        /// </summary>
        private int Hash(KeySlice key)
        {
            uint hash = 0u;
            for (int i = key.Offset; i < key.Offset + key.Length; i++)
            {
                hash = (hash << 4) + key.Buffer[i];
                // Moves the top four bits into bits 4 to 7, then clears them from the top by XOR
                // with the same mask value.
                uint high = hash & 0xF0000000u;
                if (high != 0)
                {
                    hash ^= high >> 24;
                    hash ^= high;
                }
            }
            hash %= BucketCount;
            return (int)hash;
        }

        public Variable Intern(string name)
        {
            // The slice copies the string into a new char array, and the string itself becomes the
            // stored name if the spelling is new.
            return Intern(new KeySlice(name), Lexicon.Kind.Identifier, name);
        }

        public Variable Intern(char[] buffer, int offset, int length)
        {
            // Passes a null name, so a string is built from the buffer range only when the
            // spelling is not already present.
            return Intern(new KeySlice(buffer, offset, length), Lexicon.Kind.Identifier, null);
        }

        private Variable Intern(string name, Lexicon.Kind kind)
        {
            return Intern(new KeySlice(name), kind, name);
        }

        /// <summary>
        /// Returns whatever Variable already holds the spelling, so an identifier whose text
        /// matches a keyword gets that keyword's Variable and kind rather than a new Identifier
        /// one.
        /// </summary>
        private Variable Intern(KeySlice key, Lexicon.Kind kind, string name)
        {
            int index = Hash(key);
            Bucket bucket = buckets[index];
            if (bucket != null)
            {
                Variable found = bucket.Find(key);
                if (found != null)
                    return found;
            }
            else
            {
                bucket = new Bucket();
                buckets[index] = bucket;
            }

            // Reached only on a miss; builds the stored name from exactly Length characters
            // starting at Offset.
            if (name == null)
                name = new StringBuilder(key.Length).Append(key.Buffer, key.Offset, key.Length).ToString();

            Variable variable = new Variable(name, kind, this);
            // Add runs only after Find has missed in this bucket, so its equal-key exception is
            // not reached from here.
            bucket.Add(name, variable);
            return variable;
        }

        /// <summary>
        /// Describes a character range that references the caller's array rather than copying it
        /// when built from a buffer.
        /// </summary>
        private struct KeySlice
        {
            public readonly char[] Buffer;
            public readonly int Offset;
            public readonly int Length;

            public KeySlice(char[] buffer, int offset, int length)
            {
                Buffer = buffer;
                Offset = offset;
                Length = length;
            }

            public KeySlice(string text)
            {
                Buffer = text.ToCharArray();
                Offset = 0;
                Length = text.Length;
            }

            /// <summary>
            /// Orders by length first and then by ordinal character code. So "if" sorts before
            /// "for" even though 'i' &gt; 'f', and "in" compares greater than "if" because 'n' &gt;
            /// 'f'. Returns only -1, 0 or 1, which the bucket switches rely on.
            /// </summary>
            public int Compare(string str)
            {
                if (Length != str.Length)
                {
                    if (Length < str.Length)
                        return -1;
                    else
                        return 1;
                }

                for (int i = 0; i < Length; i++)
                {
                    char a = Buffer[Offset + i];
                    char b = str[i];
                    if (a > b)
                        return 1;
                    if (a < b)
                        return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Binary search tree of entries keyed by their stored name, using the KeySlice.Compare
        /// order.
        /// </summary>
        private sealed class Bucket
        {
            /// <summary>
            /// Null while the bucket is empty.
            /// </summary>
            private Entry root;

            /// <summary>
            /// Walks down from the root to a null child on the side Compare picks and attaches a
            /// new entry there. An equal key throws InvalidOperationException, so callers must
            /// check Find first. The new entry is then assigned as root before Splay is called on
            /// it.
            /// </summary>
            public void Add(string key, Variable value)
            {
                KeySlice slice = new KeySlice(key);
                Entry added = null;
                if (root != null)
                {
                    Entry node = root;
                    bool done = false;
                    do
                    {
                        switch (slice.Compare(node.Key))
                        {
                            case -1:
                                if (node.Left != null)
                                {
                                    node = (Entry)node.Left;
                                }
                                else
                                {
                                    added = new Entry(key, value);
                                    node.SetLeft(added);
                                    done = true;
                                }
                                break;
                            case 1:
                                if (node.Right != null)
                                {
                                    node = (Entry)node.Right;
                                }
                                else
                                {
                                    added = new Entry(key, value);
                                    node.SetRight(added);
                                    done = true;
                                }
                                break;
                            default:
                                throw new InvalidOperationException();
                        }
                    } while (!done);
                }
                else
                {
                    added = new Entry(key, value);
                }
                root = added;
                added.Splay();
            }

            /// <summary>
            /// A hit makes the found entry root and calls Splay before returning its Value. A miss
            /// leaves root unchanged and returns null.
            /// </summary>
            public Variable Find(KeySlice key)
            {
                Entry node = root;
                while (node != null)
                {
                    switch (key.Compare(node.Key))
                    {
                        case -1:
                            node = (Entry)node.Left;
                            break;
                        case 1:
                            node = (Entry)node.Right;
                            break;
                        default:
                            root = node;
                            node.Splay();
                            return node.Value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Tree node holding the key text and its Variable. The links and Splay come from
            /// SplayNode, and Left and Right are cast back to Entry.
            /// </summary>
            private sealed class Entry : SplayNode
            {
                public readonly string Key;
                public readonly Variable Value;

                public Entry(string key, Variable value)
                {
                    Key = key;
                    Value = value;
                }
            }
        }
    }
}
