/*
 * Parses, prints and orders versions of the form
 * major[.minor[.patch[.revision]]][-prerelease][+build]. Version holds four ints and optional
 * prerelease and build VersionMetadata; VersionMetadata splits a dotted identifier into components
 * that each remember whether they are integers. Ordering compares Major, Minor, Patch and
 * Revision, then the prerelease, where having none ranks highest; equality, hashing and ordering
 * never read Build. default(Version) is 0.0 with no metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static System.String;

namespace Quanedex.ApplicationManagement;

/// <summary>
/// Contains version information.  This class is not compatible with System.Version semantics for
/// the most part.  Versions might contain metadata, like "Alpha" or "Beta".  Metadata following
/// a '-' is a sorted field, and a '+' indicates informational metadata.  In general, SemVer 2.0
/// is respected, and build metadata is ignored when making version comparisons.  Two versions
/// that differ only in build metadata are considered equal.
/// </summary>
public readonly partial struct Version : IEquatable<Version>, IComparable<Version>, IComparable
{
    /// <summary>
    /// Matches up to four dot-separated digit runs, then an optional '-' prerelease and an optional
    /// '+' build made of letters, digits, '_', '.' and '-'. Example: 1.2-rc.1+abc yields major 1,
    /// minor 2, prerelease rc.1 and build abc. A '-' inside the prerelease stays part of it, so
    /// 1.0-a-b has prerelease a-b. Leading zeros such as 01 are accepted, and \d also matches
    /// non-ASCII digits, which int.TryParse later rejects.
    /// </summary>
    private static readonly Regex VersionParseRegex =
        new Regex(
            @"^(?<major>\d+)(\.(?<minor>\d+)(\.(?<patch>\d+)(\.(?<revision>\d+))?)?)?(\-(?<prerelease>[A-Za-z0-9_\.\-]+))?(\+(?<build>[A-Za-z0-9_\.\-]+))?$");

    public readonly int Major;
    public readonly int Minor;
    public readonly int Patch;
    public readonly int Revision;
    /// <summary>
    /// Build is kept for ToString only; Equals, GetHashCode and CompareTo ignore it.
    /// </summary>
    public readonly VersionMetadata? Prerelease;
    public readonly VersionMetadata? Build;

    /// <summary>
    /// Parts are stored without range checks, so negative values are kept as given.
    /// </summary>
    public Version(int major, int minor, int patch = 0, int revision = 0, VersionMetadata? prerelease = null, VersionMetadata? build = null)
    {
        Major = major;
        Minor = minor;
        Patch = patch;
        Revision = revision;
        Prerelease = prerelease;
        Build = build;
    }

    /// <summary>
    /// Patch is taken from System.Version.Build, because the two types name the third part
    /// differently. A part that System.Version leaves unset (-1) becomes 0.
    /// </summary>
    public Version(System.Version version, VersionMetadata? prerelease = null, VersionMetadata? build = null)
        : this(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0), prerelease, build)
    {
    }

    public Version(System.Version version, string prerelease = null, string build = null)
        : this(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0), prerelease, build)
    {
    }

    /// <summary>
    /// Because Equals skips Build, 1.0+a == 1.0+b is true.
    /// </summary>
    public static bool operator ==(Version left, Version right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Version left, Version right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// The ordering operators go through CompareTo, so 1.0-alpha &lt; 1.0 is true.
    /// </summary>
    public static bool operator <(Version left, Version right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >(Version left, Version right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator <=(Version left, Version right)
    {
        return left.CompareTo(right) <= 0;
    }

    public static bool operator >=(Version left, Version right)
    {
        return left.CompareTo(right) >= 0;
    }

    /// <summary>
    /// Prerelease and build are dropped, and System.Version throws ArgumentOutOfRangeException if
    /// any part is negative.
    /// </summary>
    public static explicit operator System.Version(Version version)
    {
        return new System.Version(version.Major, version.Minor, version.Patch, version.Revision);
    }

    /// <summary>
    /// Parse a version into a version object, following semantic versioning standard 2.0
    /// </summary>
    public static bool TryParse(string versionString, out Version version)
    {
        // Every false return leaves version as default, i.e. 0.0.
        version = default(Version);
        // A null versionString makes Regex.Match throw ArgumentNullException, so this method can
        // still throw.
        var match = VersionParseRegex.Match(versionString);
        if (!match.Success)
        {
            return false;
        }

        // Note the [a-z0-9_\.\-] ranges are those specified by SemVer
        // https://semver.org/#spec-item-9
        // based on the rules defined here
        // https://semver.org/#backusnaur-form-grammar-for-valid-semver-versions

        if (!int.TryParse(match.Groups["major"].Value, out var major))
        {
            // Reached when the digits overflow int, e.g. 3000000000.1, or are non-ASCII digits
            // matched by \d. The minor, patch and revision checks below return false for the same
            // reasons.
            return false;
        }

        int minor = 0, patch = 0, revision = 0;

        // Unmatched optional groups leave these null, so 1.0 gets no prerelease and no build.
        string prerelease = null;
        string build = null;

        var minorGroup = match.Groups["minor"];
        var patchGroup = match.Groups["patch"];
        var revisionGroup = match.Groups["revision"];
        var prereleaseGroup = match.Groups["prerelease"];
        var buildGroup = match.Groups["build"];

        if (minorGroup.Success)
        {
            if (!int.TryParse(minorGroup.Value, out minor))
            {
                return false;
            }
        }

        if (patchGroup.Success)
        {
            if (!int.TryParse(patchGroup.Value, out patch))
            {
                return false;
            }
        }

        if (revisionGroup.Success)
        {
            if (!int.TryParse(revisionGroup.Value, out revision))
            {
                return false;
            }
        }

        if (prereleaseGroup.Success)
        {
            prerelease = prereleaseGroup.Value;
        }

        if (buildGroup.Success)
        {
            build = buildGroup.Value;
        }

        version = new Version(major, minor, patch, revision, prerelease, build);
        return true;
    }

    /// <summary>
    /// Like TryParse, except throws an exception on failure.
    /// </summary>
    public static Version Parse(string versionString)
    {
        // Throws InvalidFormat for anything TryParse rejects; a null string fails earlier with
        // ArgumentNullException from Regex.Match.
        if (!TryParse(versionString, out var version))
        {
            throw new ApplicationManagementException(ErrorCode.InvalidFormat, "Invalid version format: " + versionString);
        }

        return version;
    }

    /// <summary>
    /// Like Parse, except parses string arrays instead of individual strings.
    /// </summary>
    public static Version[] Parse(string[] versionStrings)
    {
        // A null array gives null, but a null or bad element throws as in Parse and aborts the
        // whole array.
        if (versionStrings == null)
        {
            return null;
        }

        return versionStrings.Select(Parse).ToArray();
    }

    /// <summary>
    /// Returns a string version of the data in this Version object.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder()
            .Append(Major)
            .Append('.')
            .Append(Minor);
        if (Patch != 0 || Revision != 0)
        {
            sb.Append('.')
                .Append(Patch);
        }
        if (Revision != 0)
        {
            sb.Append('.')
                .Append(Revision);
        }
        if (Prerelease != null)
        {
            // Uses VersionMetadata.ToString, which rejoins the components with dots.
            sb.Append('-')
                .Append(Prerelease);
        }
        if (Build != null)
        {
            sb.Append('+')
                .Append(Build);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Compares the four parts and then the prerelease text component by component; Build is not
    /// read.
    /// </summary>
    public bool Equals(Version other)
    {
        return this.Major == other.Major && this.Minor == other.Minor && this.Patch == other.Patch &&
               this.Revision == other.Revision && VersionMetadata.Equals(this.Prerelease, other.Prerelease);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Version))
            return false;
        var other = (Version)obj;
        return Equals(other);
    }

    public override int GetHashCode()
    {
        // Mixes the parts with multiply-by-397 and XOR. The prerelease is passed as a boxed struct
        // rather than a string, so the comparer hashes it with VersionMetadata.GetHashCode and the
        // hash stays case-sensitive like Equals; a missing prerelease adds 0.
        return (((this.Major * 397 ^ this.Minor) * 397 ^ this.Patch) * 397 ^ this.Revision) * 397 ^
               (this.Prerelease != null ? StringComparer.OrdinalIgnoreCase.GetHashCode((object)this.Prerelease) : 0);
    }

    public int CompareTo(Version other)
    {
        int result;

        // Parts compare numerically in order, e.g. 1.2.10 > 1.2.9. Only when all four match does
        // the prerelease decide, so 1.2.3-beta < 1.2.3.
        if ((result = this.Major.CompareTo(other.Major)) != 0)
            return result;
        if ((result = this.Minor.CompareTo(other.Minor)) != 0)
            return result;
        if ((result = this.Patch.CompareTo(other.Patch)) != 0)
            return result;
        if ((result = this.Revision.CompareTo(other.Revision)) != 0)
            return result;

        return VersionMetadata.Compare(this.Prerelease, other.Prerelease);
    }

    public int CompareTo(object obj)
    {
        // Per IComparable, any Version sorts after null.
        if (obj == null) return 1;
        Version other;
        if (obj is Version)
        {
            other = (Version)obj;
        }
        else
        {
            throw new ArgumentException("Object must be of type Version");
        }
        return CompareTo(other);
    }
}

/// <summary>
/// A semver prerelease identifier, meant to disambiguate between releases of the same version.
/// </summary>
public readonly struct VersionMetadata : IComparable<VersionMetadata>, IComparable, IEquatable<VersionMetadata>
{
    /// <summary>
    /// The first two components live in fields and the third onward in _componentsN, which is null
    /// when there are two or fewer; GetComponentsCore rejoins them in order for comparison and
    /// printing.
    /// </summary>
    private readonly VersionIdentifierComponent _component1;
    private readonly VersionIdentifierComponent? _component2;
    private readonly VersionIdentifierComponent[] _componentsN;

    /// <summary>
    /// Empty or null input throws ArgumentNullException. Example: 'rc.1.x' gives rc, then 1
    /// (numeric), then an array holding x; 'a..b' keeps an empty middle component.
    /// </summary>
    public VersionMetadata(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentNullException(nameof(identifier));
        }
        var components = identifier.Split('.');
        _component1 = new VersionIdentifierComponent(components[0]);
        if (components.Length > 1)
        {
            _component2 = new VersionIdentifierComponent(components[1]);
            if (components.Length > 2)
            {
                _componentsN = components.Skip(2).Select(x => new VersionIdentifierComponent(x)).ToArray();
            }
            else
            {
                _componentsN = null;
            }
        }
        else
        {
            _component2 = null;
            _componentsN = null;
        }
    }

    /// <summary>
    /// Two missing prereleases are equal; a missing one and a present one never are.
    /// </summary>
    public static bool Equals(VersionMetadata? left, VersionMetadata? right)
    {
        if (left == null && right == null)
        {
            return true;
        }

        if (left == null || right == null)
        {
            return false;
        }

        return left.Value.Equals(right.Value);
    }

    /// <summary>
    /// Accepts the nullable values that Version stores; the two one-sided null branches mirror each
    /// other.
    /// </summary>
    public static int Compare(VersionMetadata? left, VersionMetadata? right)
    {
        if (left == null && right == null)
        {
            return 0;
        }

        // 1.0.0-a < 1.0.0
        if (left == null)
        {
            return 1;
        }

        if (right == null)
        {
            return -1;
        }

        return left.Value.CompareTo(right.Value);
    }

    public static bool operator ==(VersionMetadata left, VersionMetadata right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(VersionMetadata left, VersionMetadata right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// Follows CompareTo, e.g. alpha &lt; alpha.1 &lt; beta &lt; beta.2 &lt; beta.11.
    /// </summary>
    public static bool operator <(VersionMetadata left, VersionMetadata right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >(VersionMetadata left, VersionMetadata right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator <=(VersionMetadata left, VersionMetadata right)
    {
        return left.CompareTo(right) <= 0;
    }

    public static bool operator >=(VersionMetadata left, VersionMetadata right)
    {
        return left.CompareTo(right) >= 0;
    }

    /// <summary>
    /// Yields the original text of each component in order; ToString uses it.
    /// </summary>
    public IEnumerable<string> GetComponents()
    {
        return GetComponentsCore().Select(x => x.Value);
    }

    private IEnumerable<VersionIdentifierComponent> GetComponentsCore()
    {
        yield return _component1;

        if (_component2.HasValue)
        {
            yield return _component2.Value;
        }

        if (_componentsN == null)
        {
            yield break;
        }
        foreach (var component in _componentsN)
        {
            yield return component;
        }
    }

    /// <summary>
    /// One dot-separated piece of a prerelease. It keeps its text for equality and, when the text
    /// reads as an int, the number for ordering.
    /// </summary>
    private readonly struct VersionIdentifierComponent : IComparable<VersionIdentifierComponent>, IComparable, IEquatable<VersionIdentifierComponent>
    {
        public readonly string Value;
        public readonly int? NumericValue;

        public VersionIdentifierComponent(string value)
        {
            Value = value;
            // A leading '-' keeps text like '-1' out of the numeric path. int.TryParse would also
            // accept '+' and spaces, but the parse regex never lets those into a prerelease.
            // Digits beyond int range, such as 99999999999, count as text.
            if (value.Length > 0 && value[0] != '-' && int.TryParse(value, out var number))
            {
                NumericValue = number;
            }
            else
            {
                NumericValue = null;
            }
        }

        public int CompareTo(VersionIdentifierComponent other)
        {
            if (NumericValue != null && other.NumericValue != null)
            {
                // When both are numeric they compare by value, so 2 < 10 although '10' sorts
                // before '2' as text.
                return NumericValue.Value.CompareTo(other.NumericValue.Value);
            }
            // https://semver.org/#spec-item-11: A larger set of pre-release fields has a higher precedence...
            //   numeric identifiers always have lower precedence than non-numeric identifiers
            if (NumericValue != null)
            {
                return -1;
            }

            if (other.NumericValue != null)
            {
                return 1;
            }

            // Ordinal and case-sensitive: 'Beta' sorts before 'alpha' because 'B' has a lower code
            // than 'a'.
            return string.Compare(Value, other.Value, StringComparison.Ordinal);
        }

        public bool Equals(VersionIdentifierComponent other)
        {
            // Equality and GetHashCode look only at the text.
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is VersionIdentifierComponent))
                return false;
            var other = (VersionIdentifierComponent)obj;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            VersionIdentifierComponent other;
            if (obj is VersionIdentifierComponent)
            {
                other = (VersionIdentifierComponent)obj;
            }
            else
            {
                throw new ArgumentException("Object must be of type VersionIdentifierComponent");
            }
            return CompareTo(other);
        }

        public static bool operator ==(VersionIdentifierComponent left, VersionIdentifierComponent right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(VersionIdentifierComponent left, VersionIdentifierComponent right)
        {
            return !left.Equals(right);
        }

        public static bool operator <(VersionIdentifierComponent left, VersionIdentifierComponent right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator >(VersionIdentifierComponent left, VersionIdentifierComponent right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator <=(VersionIdentifierComponent left, VersionIdentifierComponent right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >=(VersionIdentifierComponent left, VersionIdentifierComponent right)
        {
            return left.CompareTo(right) >= 0;
        }
    }

    public bool Equals(VersionMetadata other)
    {
        // Components match by text. The nullable _component2 matches when both are absent, and
        // _componentsN matches when both are null, are the same array, or hold equal sequences.
        return this._component1.Equals(other._component1) && this._component2.Equals(other._component2) && (Equals(this._componentsN, other._componentsN) || (this._componentsN != null && other._componentsN != null && this._componentsN.SequenceEqual(other._componentsN)));
    }
    public override bool Equals(object obj)
    {
        if (!(obj is VersionMetadata))
            return false;
        var other = (VersionMetadata)obj;
        return this.Equals(other);
    }
    /// <summary>
    /// Folds each component's text hash in order with multiply-by-397 and XOR, so rc.1 and 1.rc
    /// hash differently; an absent _component2 adds 0.
    /// </summary>
    public override int GetHashCode()
    {
        var result = this._component1.GetHashCode();
        result = (result * 397) ^ this._component2.GetHashCode();

        if (this._componentsN != null)
        {
            foreach (var component in this._componentsN)
            {
                result = (result * 397) ^ component.GetHashCode();
            }
        }
        return result;
    }
    public int CompareTo(VersionMetadata other)
    {
        // https://semver.org/#spec-item-11
        using var thisEnumerator = this.GetComponentsCore().GetEnumerator();
        using var otherEnumerator = other.GetComponentsCore().GetEnumerator();
        // Walks both component lists in step. The first unequal pair decides, and a list that runs
        // out first is lower, e.g. rc.1 < rc.1.1 and rc.2 < rc.10.
        while (true)
        {
            var thisHasNext = thisEnumerator.MoveNext();
            var otherHasNext = otherEnumerator.MoveNext();

            if (!thisHasNext && !otherHasNext)
            {
                return 0;
            }

            if (!thisHasNext)
            {
                return -1;
            }

            if (!otherHasNext)
            {
                return 1;
            }

            var comparison = thisEnumerator.Current.CompareTo(otherEnumerator.Current);
            if (comparison != 0)
            {
                return comparison;
            }
        }
    }
    public int CompareTo(object obj)
    {
        // Per IComparable, any value sorts after null.
        if (obj == null) return 1;
        VersionMetadata other;
        if (obj is VersionMetadata)
        {
            other = (VersionMetadata)obj;
        }
        else
        {
            throw new ArgumentException("Object must be of type VersionMetadata");
        }
        return CompareTo(other);
    }

    /// <summary>
    /// Rejoining the split components gives back the identifier text passed to the constructor.
    /// </summary>
    public override string ToString()
    {
        return string.Join(".", GetComponents());
    }
}
