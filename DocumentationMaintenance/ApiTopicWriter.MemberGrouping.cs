namespace DocumentationMaintenance
{
    using System;
    using System.Collections.Generic;
    using TalreLio.Core.Services;

    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Groups each non-null child into a list keyed by its metadata name, cut at the first
        /// backtick when that is not the first character, so "List`1" files under "List". Method
        /// symbols override this: kind 1 always uses "#ctor", and kinds 2 and 9 use the full
        /// metadata name, backtick included. A null or empty list leaves the dictionary unchanged,
        /// and children sharing a key keep their list order.
        /// </summary>
        static void FillDictionary(
            Dictionary<string, List<object>> responChilds,
            List<object> childs)
        {
        	if (childs != null)
            {
                if (childs.Count > 0)
                {
                    for (int i = childs.Count, k = 0; k < i; k++)
                    {
                        object child = childs[k];
                        if (child != null)
                        {
                            string key = (string)SymbolReflection.MetadataNameProperty().GetValue(child, null);
                            if (key.IndexOf('`') > 0)
                            {
                                key = key.Substring(0, key.IndexOf('`'));
                            }
                            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(child.GetType()))
                            {
                                int childKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(child, null);
                                if (childKind == 1)
                                {
                                    key = "#ctor";
                                }
                                else if (childKind == 2 || childKind == 9)
                                {
                                    key = (string)SymbolReflection.MetadataNameProperty().GetValue(child, null);
                                }
                            }
                            if (!responChilds.ContainsKey(key))
                            {
                                responChilds.Add(key, new List<object>());
                                responChilds[key].Add(child);
                            }
                            else
                            {
                                responChilds[key].Add(child);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any element's containing type is the same reference as child
        /// (object == compares references), otherwise true; an empty list gives true.
        /// </summary>
        internal bool SelectIfBearsEqualResponsibilities(
            object child,
            List<object> childs)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                if (SymbolReflection.ContainingTypeProperty().GetValue(childs[i], null) == child)
                {
                    return false;
                }
            }
            return true;
        }

        bool DoesNotMatchPrefix(string prefix, object member)
        {
            // The first two characters of the member prefix are dropped before comparing.
            string memberName = GetMemberPrefix(member).Substring(2);
            // A null prefix never excludes a member.
            if (prefix != null)
            {
                // A name no longer than the prefix counts as a mismatch even when equal to it, so
                // "Get" does not match prefix "get".
                if (memberName.Length <= prefix.Length)
                {
                    return true;
                }
                if (memberName.Length > prefix.Length)
                {
                    // Comparison ignores case, so "GetValue" matches prefix "get".
                    if (!memberName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each value to itself. A duplicate or null value makes Add throw, while a null or
        /// empty list gives an empty dictionary.
        /// </summary>
        Dictionary<object, object> CreateDictionaryWithAllValues(List<object> values)
        {
            if (values != null &&
                values.Count > 0)
                {
                    Dictionary<object, object> dictionary = new Dictionary<object, object>(values.Count);
                    for (int i = 0; i < values.Count; i++)
                    {
                        object value = values[i];
                        dictionary.Add(value, value);
                    }
                    return dictionary;
                }

            return new Dictionary<object, object>();
        }
        
        string EnsurePostFix(string text)
        {
        	// Only the first underscore is examined, so "a_b_2" becomes "a_b_2_1" because "b_2"
        	// does not parse.
        	int underscorePos = text.IndexOf('_');
            // An underscore at index 0 or as the last character returns the text unchanged, for
            // example "Name_".
            if (underscorePos > 0)
            {
                // underscore after the first character
                if (underscorePos < text.Length - 1)
                {
                    // more then underscore
                    string analyzeString = text.Substring(underscorePos + 1);
                    int number = -1;
                    // TryParse accepts a sign, so "Name_-1" becomes "Name_0".
                    if (int.TryParse(analyzeString, out number))
                    {
                        string firstPart = text.Substring(0, underscorePos + 1);
                        number++;
                        // The post-increment takes effect after the value is used, so "Name_3"
                        // becomes "Name_4".
                        text = string.Concat(firstPart, number++);
                    }
                    else
                    {
                        // A non-numeric suffix keeps its text and gains one, so "Name_x" becomes
                        // "Name_x_1".
                        text = string.Concat(text, "_1");
                    }
                }
            }
            else if (underscorePos == -1)
            {
                // no underscore
                text = string.Concat(text, "_1");
            }
            return text;
        }
    }
}
