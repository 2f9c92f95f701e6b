/*
 * Represents a path into the view model as an array of tokens, each a name with an optional index
 * and flags for root and field. Every builder (CreateChild, Combine, CombineIndex, Sublocator,
 * Ancestor, GetNonindexedLocator, Parse) fills a fresh token array and never changes the source's
 * array, so a parent keeps its value after its children are made. Parse and ToString map between
 * the array and text such as "/a/b[3]#f", where "/" starts a plain token, "#" starts a field token
 * and "[]" marks an index whose value is missing. Equality, hashing, ordering and the ancestor
 * tests all compare token names and indices and ignore flags.
 */
namespace Keysight.XFramework.Common;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Represents an absolute path to a particular value in the view model
/// </summary>  
public class Locator : IComparable<Locator>, IEquatable<Locator> {

    /// <summary>
    /// One step of the path; being a struct, copying an array of tokens copies each token, which is
    /// what lets the builders edit indices on a copy.
    /// </summary>
    public struct Token {
        public string Name;
        public int Index;
        public LocatorTokenFlags Flags;

        public bool IsIndexed => Index != Locator.NoIndex;

        public bool IsRoot => (Flags & LocatorTokenFlags.Root) == LocatorTokenFlags.Root;

        public bool IsField => (Flags & LocatorTokenFlags.Field) == LocatorTokenFlags.Field;

        public override string ToString() {
            return (IsIndexed ? Name + "[" + Index.ToString() + "]" : Name) + " (" + Flags.ToString() + ")";
        }

        public override int GetHashCode() {
            return Name.GetHashCode() ^ Index;
        }

        /// <summary>
        /// Compares name and index only, so tokens that differ just in Flags are equal; the same
        /// holds for GetHashCode.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is Locator.Token)) {
                return false;
            }

            Locator.Token other = (Locator.Token)obj;
            return Name == other.Name && Index == other.Index;
        }

        /// <summary>
        /// An indexed token becomes MissingIndex, so it still prints as "[]", while an unindexed
        /// token stays NoIndex.
        /// </summary>
        public Locator.Token NonIndexed() {
            return new Locator.Token() { Name = Name, Index = IsIndexed ? Locator.MissingIndex : Locator.NoIndex, Flags = Flags };
        }
    }

    /// <summary>
    /// NoIndex means the token has no brackets at all; MissingIndex means brackets with no number,
    /// and IsIndexed counts it as indexed.
    /// </summary>
    private const int NoIndex = -1;
    private const int MissingIndex = -2;

    /// <summary>
    /// Used by the builders, which then replace m_tokens with their own array; on its own it makes
    /// the zero-token Empty locator.
    /// </summary>
    private Locator() {
        m_tokens = new Token[0];
    }

    private Locator(Locator parent, string name, LocatorTokenFlags flags) : this(parent, name, Locator.NoIndex, flags) { }

    private Locator(string name) : this(null, name, Locator.NoIndex, LocatorTokenFlags.None) { }

    /// <summary>
    /// The new token goes in the last slot first; copying the parent's tokens into slots 0..n-1
    /// afterwards leaves that slot alone. With a null parent the result is a single token.
    /// </summary>
    private Locator(Locator parent, string name, int index, LocatorTokenFlags flags) {
        if (parent == null) {
            m_tokens = new Token[1];
        } else {
            m_tokens = new Token[parent.m_tokens.Length + 1];
        }

        m_tokens[m_tokens.Length - 1] = new Token() { Name = name, Index = index, Flags = flags };

        if (parent != null) {
            parent.m_tokens.CopyTo(m_tokens, 0);
        }
    }

    /// <summary>
    /// Creates a root locator with the given name.
    /// </summary>
    public static Locator CreateRoot(string name) {
        return new Locator(name);
    }


    public Locator CreateChild(string childName, LocatorTokenFlags visibility = LocatorTokenFlags.None) {
        return new Locator(this, childName, visibility);
    }

    public Locator CreateChild(string childName, int index, LocatorTokenFlags visibility = LocatorTokenFlags.None) {
        return new Locator(this, childName, index, visibility);
    }

    public static Locator Combine(Locator locator1, string name) {
        return new Locator(locator1, name, LocatorTokenFlags.None);
    }

    /// <summary>
    /// Concatenates the two token arrays, so /a/b + /c gives /a/b/c with every token's flags and
    /// index kept.
    /// </summary>
    public static Locator Combine(Locator locator1, Locator locator2) {
        var result = new Locator();
        result.m_tokens = new Token[locator1.m_tokens.Length + locator2.m_tokens.Length];
        Array.Copy(locator1.m_tokens, 0, result.m_tokens, 0, locator1.m_tokens.Length);
        Array.Copy(locator2.m_tokens, 0, result.m_tokens, locator1.m_tokens.Length, locator2.m_tokens.Length);
        return result;
    }

    /// <summary>
    /// Joins text only, with no parsing: "a" and "b" give "a/b".
    /// </summary>
    public static string Combine(string locator1, string locator2) {
        return locator1 + Separator + locator2;
    }

    /// <summary>
    /// Copies the tokens and sets the index of the last one, so /a/b with 4 gives /a/b[4]; the
    /// source keeps its own index.
    /// </summary>
    public static Locator CombineIndex(Locator locator, int index) {
        var result = new Locator();
        result.m_tokens = new Token[locator.m_tokens.Length];
        Array.Copy(locator.m_tokens, result.m_tokens, locator.m_tokens.Length);
        result.m_tokens[result.m_tokens.Length - 1].Index = index;
        return result;
    }

    public static Locator CombineIndex(Locator locator) {
        return CombineIndex(locator, Locator.MissingIndex);
    }

    public static Locator operator +(Locator locator, string name) {
        return Combine(locator, name);
    }

    public static Locator operator +(Locator locator1, Locator locator2) {
        return Combine(locator1, locator2);
    }

    /// <summary>
    /// An empty locator
    /// </summary>
    public static Locator Empty => s_Empty;

    public const char Separator = '/';
    public const char FieldSeparator = '#';
    private static Locator s_Empty = new Locator();


    /// <summary>
    /// Returns the token count of the Locator
    /// </summary>
    public int Count => m_tokens.Length;


    /// <summary>
    /// Returns the i'th token in the locator
    /// </summary>
    public Token this[int i] => m_tokens[i];

    /// <summary>
    /// Returns the root token
    /// </summary>
    public Token RootToken => m_tokens[0];

    /// <summary>
    /// Returns the leaf token
    /// </summary>
    public Token LeafToken => m_tokens[m_tokens.Length - 1];
    /// <summary>
    /// Null when the leaf is a plain token, otherwise the leaf's name.
    /// </summary>
    public string LeafFieldName => LeafToken.IsField ? LeafToken.Name : null;

    /// <summary>
    /// Returns the name of the leaf token
    /// </summary>
    public string LeafTokenName => LeafToken.Name;


    /// <summary>
    /// A Read-only list of the locator tokens
    /// </summary>
    public IList<Token> Tokens => m_tokens;

    /// <summary>
    /// Returns a sublocator, starting at the given token
    /// </summary>
    public Locator Sublocator(int startAt) {
        // Keeps tokens from startAt to the end: /a/b/c with 1 gives b/c.
        Locator sublocator = new Locator();
        sublocator.m_tokens = new Token[this.m_tokens.Length - startAt];
        Array.Copy(this.m_tokens, startAt, sublocator.m_tokens, 0, sublocator.m_tokens.Length);
        return sublocator;
    }

    /// <summary>
    /// lastToken is inclusive: Ancestor(1) of /a/b/c gives /a/b, which is how Parent drops just the
    /// leaf.
    /// </summary>
    public Locator Ancestor(int lastToken) {
        Locator sublocator = new Locator();
        sublocator.m_tokens = new Token[lastToken + 1];
        Array.Copy(this.m_tokens, 0, sublocator.m_tokens, 0, lastToken + 1);
        return sublocator;
    }

    /// <summary>
    /// Returns a sublocator of all but the last token
    /// </summary>
    public Locator Parent => Ancestor(this.Count - 2);

    /// <summary>
    /// Returns a copy of this locator, but with any index parendings changed to Locator.MissingIndex
    /// </summary>
    public Locator GetNonindexedLocator() {
        // Array.Copy copies the token structs, so setting Index below changes only the copy;
        // /a[2]/b becomes /a[]/b.
        Locator locator = new Locator();
        locator.m_tokens = new Token[this.m_tokens.Length];
        Array.Copy(this.m_tokens, locator.m_tokens, this.m_tokens.Length);
        for (int i = 0; i < locator.m_tokens.Length; i++) {
            if (locator.m_tokens[i].IsIndexed) {
                locator.m_tokens[i].Index = Locator.MissingIndex;
            }
        }
        return locator;
    }

    /// <summary>
    /// Returns the locator in string form
    /// </summary>
    public override string ToString() {
        return ToString("", true, Separator.ToString());
    }

    /// <summary>
    /// Cache of the default string form, filled on first use by ToString.
    /// </summary>
    private string m_string;

    /// <summary>
    /// Returns the locator in string form
    /// </summary>
    public string ToString(string format, bool prefix, string separator) {
        if (format == "" && prefix && separator == Separator.ToString()) {
            // Only the default form (format "", prefix, "/") is cached.
            return m_string = m_string ?? ToStringInternal(format, prefix, separator);
        }
        return ToStringInternal(format, prefix, separator);
    }

    /// <summary>
    /// "F" gives a display form such as "a → b[3]" with fields left out; "T" gives "a_b3_f" with no
    /// brackets; any other format uses the default "/" form with a leading separator.
    /// </summary>
    public string ToString(string format) {
        if (format == "F") {
            return ToStringInternal(format, false, " → ");
        } else if (format == "T") {
            return ToStringInternal(format, false, "_");
        } else {
            return ToStringInternal(format, true, Separator.ToString());
        }
    }

    /// <summary>
    /// Built token by token: a field token adds "#" (or "_" for "T") plus its name and never the
    /// separator; a plain token adds the separator unless it is the first token and prefix is
    /// false; then any index is added. Format "A" prints every index as "[]", and MissingIndex
    /// always prints as "[]".
    /// </summary>
    private string ToStringInternal(string format, bool prefix, string separator) {
        if (m_tokens.Length == 0) {
            return string.Empty;
        }

        int startIndex = 0;

        StringBuilder locatorString = new StringBuilder();
        for (int i = startIndex; i < m_tokens.Length; i++) {
            // Under "F" a field's name is skipped, but an index it carries is still written below.
            if (m_tokens[i].IsField) {
                if (format != "F") {
                    locatorString.Append(format == "T" ? '_' : FieldSeparator);
                    locatorString.Append(m_tokens[i].Name);
                }
            } else if (m_tokens[i].Name != null) {
                if (i != startIndex || prefix) {
                    locatorString.Append(separator);
                }
                locatorString.Append(m_tokens[i].Name);
            }

            if (m_tokens[i].IsIndexed) {
                if (format == "T") {
                    locatorString.Append(m_tokens[i].Index);
                } else {
                    locatorString.Append('[');
                    if (format != "A" && m_tokens[i].Index != Locator.MissingIndex) {
                        locatorString.Append(m_tokens[i].Index);
                    }
                    locatorString.Append(']');
                }
            }
        }

        return locatorString.ToString();
    }

    /// <summary>
    /// Scans from the leaf back toward token 1 for a Root flag; token 0 is returned when none is
    /// found, and -1 for an empty locator.
    /// </summary>
    public int LastRootIndex {
        get {
            if (m_tokens.Length == 0) {
                return -1;
            }

            for (int i = m_tokens.Length - 1; i > 0; i--) {
                if (m_tokens[i].IsRoot) {
                    return i;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Constructs a Locator from a string represetnation
    /// </summary>
    public static Locator Parse(string locatorString, bool internStrings = false) {
        // Separators are counted up front to size the array, then each token is cut out between
        // one separator and the next. For "/a/b[3]#f" there are three tokens: "a" (plain), "b"
        // with index 3, and "f" (field, because the character before it is "#").
        char[] separator = new char[] { Locator.Separator, FieldSeparator };
        int currentStartPosition = -1;
        int numberOfTokens = 1;
        LocatorTokenFlags flags;

        if (locatorString.Length == 0) {
            return Empty;
        }

        // With a leading "/" the first separator does not start an extra token, so the count
        // starts at 0; without it the text before the first separator is token one.
        if (locatorString[0] == Locator.Separator) {
            currentStartPosition = 0;
            numberOfTokens = 0;
        }

        for (int i = 0; i < locatorString.Length; i++) {
            if (locatorString[i] == Locator.Separator || locatorString[i] == FieldSeparator) {
                numberOfTokens++;
            }
        }

        var returnValue = new Locator();
        returnValue.m_tokens = new Token[numberOfTokens];

        for (int tokenNumber = 0; tokenNumber < numberOfTokens; tokenNumber++) {
            // endPosition is the last character of this token; when no separator follows,
            // IndexOfAny gives -1 so endPosition is -2 and the rest of the string is taken.
            int endPosition = locatorString.IndexOfAny(separator, currentStartPosition + 1) - 1;
            string part = endPosition != -2 ? locatorString.Substring(currentStartPosition + 1, endPosition - currentStartPosition) : locatorString.Substring(currentStartPosition + 1);
            part = part.Trim();
            // The first token of a string without a leading "/" has no preceding character and is
            // always plain.
            flags = currentStartPosition == -1 || locatorString[currentStartPosition] == Locator.Separator ? LocatorTokenFlags.None : LocatorTokenFlags.Field;

            int index = Locator.NoIndex;

            // Splitting "b[3]" on the brackets gives "b", "3" and ""; any other shape, such as
            // "b[3]x" or "b[1][2]", throws. "b[]" yields MissingIndex, and a non-numeric index
            // makes int.Parse throw.
            if (part.Contains('[')) {
                string[] indexParts = part.Split(new char[] { '[', ']' });
                if (indexParts.Length != 3 || indexParts[2] != string.Empty) {
                    throw new InvalidOperationException("Incorrect locator format.");
                }
                part = indexParts[0];
                if (indexParts[1] != string.Empty) {
                    index = int.Parse(indexParts[1]);
                } else {
                    index = Locator.MissingIndex;
                }
            }

            // Interning lets repeated token names share one string instance.
            if (internStrings) {
                part = string.Intern(part);
            }

            returnValue.m_tokens[tokenNumber] = new Token() { Name = part, Index = index, Flags = flags };
            // The next token starts after the separator that ended this one.
            currentStartPosition = endPosition + 1;
        }

        return returnValue;
    }

    /// <summary>
    /// Two passes, one to size the result and one to fill it, in token order; for /a[1]/b/c[] the
    /// result is 1 then MissingIndex (-2), since a missing index still counts as indexed.
    /// </summary>
    public Indices GetIndices() {
        int indexCount = 0;
        for (int i = 0; i < m_tokens.Length; i++) {
            if (m_tokens[i].IsIndexed) {
                indexCount++;
            }
        }

        Indices indices = new Indices(indexCount);

        indexCount = 0;
        for (int i = 0; i < m_tokens.Length; i++) {
            if (m_tokens[i].IsIndexed) {
                indices[indexCount++] = m_tokens[i].Index;
            }
        }

        return indices;
    }

    /// <summary>
    /// Compares this locator to another
    /// </summary>
    public override bool Equals(object other) {

        Locator otherLocator = other as Locator;
        if (otherLocator == null) {
            return false;
        } else {
            return Equals(otherLocator);
        }
    }

    /// <summary>
    /// Compares this locator to another
    /// </summary>
    public bool Equals(Locator other) {
        // Locators of different lengths are never equal; otherwise tokens are compared pairwise by
        // name and index, ignoring flags.
        if (m_tokens.Length != other.m_tokens.Length) {
            return false;
        }

        for (int tokenNumber = 0; tokenNumber < m_tokens.Length; tokenNumber++) {
            if (m_tokens[tokenNumber].Name != other.m_tokens[tokenNumber].Name) {
                return false;
            }

            if (m_tokens[tokenNumber].Index != other.m_tokens[tokenNumber].Index) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Ancestors sort before their descendants: /a sorts before /a/b, which sorts before /a/b/c.
    /// </summary>
    int IComparable<Locator>.CompareTo(Locator other) {
        if (this.Equals(other)) {
            return 0;
        } else if (IsAncestorOf(other)) {
            return -1;
        } else if (IsDescendantOf(other)) {
            return 1;
        } else {
            // Unrelated locators are ordered by their first differing token: name, then index.
            int tokenNumber = 0;
            while (m_tokens[tokenNumber].Equals(other.m_tokens[tokenNumber])) {
                tokenNumber++;
            }
            int result = string.CompareOrdinal(m_tokens[tokenNumber].Name, other.m_tokens[tokenNumber].Name);
            return result != 0 ? result : m_tokens[tokenNumber].Index.CompareTo(other.m_tokens[tokenNumber].Index);
        }
    }

    bool IEquatable<Locator>.Equals(Locator other) {
        return this.Equals(other);
    }

    public static bool operator ==(Locator lhs, Locator rhs) {
        return object.Equals(lhs, rhs);
    }

    public static bool operator !=(Locator lhs, Locator rhs) {
        return !object.Equals(lhs, rhs);
    }

    /// <summary>
    /// Determines if the other locator is a descendant of this, meaning that if this locator were
    /// expanded to a tree, "otherLocator" would be a descendant node.
    /// </summary>
    public bool IsAncestorOf(Locator otherLocator) {
        // True when this locator's tokens are a prefix of the other's, including when the two are
        // equal.
        if (otherLocator == null) {
            return false;
        }

        if (m_tokens.Length > otherLocator.m_tokens.Length) {
            return false;
        }

        for (int tokenNumber = 0; tokenNumber < m_tokens.Length; tokenNumber++) {
            if (m_tokens[tokenNumber].Name != otherLocator.m_tokens[tokenNumber].Name) {
                return false;
            }

            if (m_tokens[tokenNumber].Index != otherLocator.m_tokens[tokenNumber].Index) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Determines if the other locator is an ancestor of this, meaning that if this locator were
    /// expanded to a tree, "this" locator would be a descendant node.
    /// </summary>
    public bool IsDescendantOf(Locator otherLocator) {
        // Mirror of IsAncestorOf: true when the other locator's tokens are a prefix of this one's,
        // including equality.
        if (otherLocator == null) {
            return false;
        }

        if (m_tokens.Length < otherLocator.m_tokens.Length) {
            return false;
        }

        for (int tokenNumber = 0; tokenNumber < otherLocator.m_tokens.Length; tokenNumber++) {
            if (m_tokens[tokenNumber].Name != otherLocator.m_tokens[tokenNumber].Name) {
                return false;
            }

            if (m_tokens[tokenNumber].Index != otherLocator.m_tokens[tokenNumber].Index) {
                return false;
            }
        }

        return true;
    }



    /// <summary>
    /// Compares a to b
    /// This comparison method ignores tokens that are fields
    /// </summary>
    public static bool EqualsIgnoringFields(Locator a, Locator b) {
        // Field tokens are skipped on both sides, so /a#f/b equals /a/b, and names and indices are
        // then compared in step.
        if (a == null && b == null) {
            return true;
        }
        if (a == null || b == null) {
            return false;
        }

        int tokenNumberA = 0;
        int tokenNumberB = 0;

        while (tokenNumberA < a.m_tokens.Length && a.m_tokens[tokenNumberA].IsField) {
            tokenNumberA++;
        }
        while (tokenNumberB < b.m_tokens.Length && b.m_tokens[tokenNumberB].IsField) {
            tokenNumberB++;
        }

        while (true) {
            // True when exactly one side has run out of non-field tokens, which means the counts
            // differ.
            if (tokenNumberA == a.m_tokens.Length ^ tokenNumberB == b.m_tokens.Length) {
                return false;
            }

            if (tokenNumberA == a.m_tokens.Length && tokenNumberB == b.m_tokens.Length) {
                return true;
            }

            if (a.m_tokens[tokenNumberA].Name != b.m_tokens[tokenNumberB].Name) {
                return false;
            }

            if (a.m_tokens[tokenNumberA].Index != b.m_tokens[tokenNumberB].Index) {
                return false;
            }

            tokenNumberA++;
            tokenNumberB++;

            while (tokenNumberA < a.m_tokens.Length && a.m_tokens[tokenNumberA].IsField) {
                tokenNumberA++;
            }
            while (tokenNumberB < b.m_tokens.Length && b.m_tokens[tokenNumberB].IsField) {
                tokenNumberB++;
            }

        }
    }

    /// <summary>
    /// Ordered from the root (index 0) to the leaf; each builder gives a new locator its own array.
    /// </summary>
    private Token[] m_tokens;

    /// <summary>
    /// Gets the Hashcode of the locator
    /// </summary>
    public override int GetHashCode() {

        // Zero doubles as "not yet computed", so a locator whose hash really is zero recomputes it
        // on every call.
        if (m_hashCode != 0) {
            return m_hashCode;
        }

        int hashCode = 0;

        for (int tokenNumber = 0; tokenNumber < m_tokens.Length; tokenNumber++) {
            // Uses the same name and index that Equals compares, so equal locators hash alike
            // whatever their flags.
            hashCode ^= m_tokens[tokenNumber].Name.GetHashCode();
            hashCode ^= m_tokens[tokenNumber].Index;
        }
        m_hashCode = hashCode;
        return hashCode;
    }

    private int m_hashCode;

    /// <summary>
    /// Given a locator that specifies a particular view, create a locator that 
    /// relative to that locator.    
    /// </summary>
    public Locator RelativeLocator(Locator ViewLocator) {
        // Counts leading tokens whose names match the view's, ignoring indices. For /a/b/c against
        // view /a/b this is 2, giving c; when this locator is wholly matched, as /a/b against
        // /a/b/c, the count drops to 1 so the leaf b is kept.
        int commonToken = 0;
        while (this.m_tokens.Length > commonToken &&
               ViewLocator.m_tokens.Length > commonToken &&
               this.m_tokens[commonToken].Name == ViewLocator.m_tokens[commonToken].Name) {
            commonToken++;
        }

        if (this.m_tokens.Length <= commonToken) {
            commonToken = this.m_tokens.Length - 1;
        }

        return this.Sublocator(commonToken);
    }


}




/// <summary>
/// A fixed-size list of index values, filled slot by slot by Locator.GetIndices.
/// </summary>
public class Indices {
    public Indices(int count) {
        this.m_indices = new int[count];
    }

    public int this[int i] {
        get { return this.m_indices[i]; }
        set { this.m_indices[i] = value; }
    }

    public int Count => this.m_indices.Length;

    private int[] m_indices;
}
