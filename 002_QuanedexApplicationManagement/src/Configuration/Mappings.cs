/*
 * Converts configuration between the XML-serializable classes of the V1 namespace and the model
 * classes of the same simple names, with one Map overload per type and direction. On the reading
 * side, required strings pass through Require and optional ones through NonEmptyOrNull before
 * model objects are built. On the writing side, false flags and optional values are turned back
 * into null, so the serializer leaves those nodes out. List overloads project each element with
 * Select(Map), keeping order and turning null into null. Container types such as ApplicationType,
 * VersionInfoType and TargetConfigurationType call the item and list overloads, so one call on a
 * root converts the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanedex.ApplicationManagement.Configuration.V1;

namespace Quanedex.ApplicationManagement.Configuration
{
	/// <summary>
	/// Every overload is named Map, so the argument's static type picks the direction. Unqualified
	/// names bind to the model types of this namespace, which take precedence over the V1 types
	/// imported by the using directive, so V1 types must be written fully qualified.
	/// </summary>
	internal static class Mappings
	{
		/// <summary>
		/// The key goes through Require, while the text value is copied as read, null included.
		/// </summary>
		public static MetadataType Map(Quanedex.ApplicationManagement.Configuration.V1.MetadataType value)
			=> new MetadataType(value.key.Require(), value.Value);

		public static Quanedex.ApplicationManagement.Configuration.V1.MetadataType Map(MetadataType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.MetadataType
			{
				key = value.Key,
				Value = value.Value,
			};

		/// <summary>
		/// The method group Map binds to the single-element overload. An empty list yields an empty
		/// list.
		/// </summary>
		public static List<MetadataType> Map(List<Quanedex.ApplicationManagement.Configuration.V1.MetadataType> value)
			=> value?.Select(Map).ToList();

		public static List<Quanedex.ApplicationManagement.Configuration.V1.MetadataType> Map(List<MetadataType> value)
		{
			return value?.Select(Map).ToList();
		}

		/// <summary>
		/// A missing Icon element arrives as null and stays null here. Index is the nullable
		/// wrapper over _index and _indexSpecified, so a document without an index attribute gives
		/// a null Index, not 0.
		/// </summary>
		public static IconType Map(Quanedex.ApplicationManagement.Configuration.V1.IconType value)
		{
			if (value == null)
				return null;

			return new IconType
			{
				ImagePath = value.imagePath.NonEmptyOrNull(),
				Index = value.index,
				Path = value.path.NonEmptyOrNull()
			};
		}

		/// <summary>
		/// Writing a null index clears _indexSpecified, so the index attribute is omitted rather
		/// than written as 0.
		/// </summary>
		public static Quanedex.ApplicationManagement.Configuration.V1.IconType Map(IconType value)
		{
			if (value == null)
				return null;

			return new Quanedex.ApplicationManagement.Configuration.V1.IconType
			{
				index = value.Index,
				imagePath = value.ImagePath.NonEmptyOrNull(),
				path = value.Path.NonEmptyOrNull()
			};
		}

		/// <summary>
		/// The base64Binary ValidAuthority elements arrive as a byte array per element and are
		/// handed to the model as a list.
		/// </summary>
		public static ApplicationType Map(Quanedex.ApplicationManagement.Configuration.V1.ApplicationType value)
			=> new ApplicationType(value.Name.Require(), value.Product.NonEmptyOrNull(), value.FeedUrl, value.ValidAuthority.ToList())
			{
				Icon = Map(value.Icon),
				IgnoredRunningApplications = value.IgnoredRunningApplication,
				Metadata = Map(value.Metadata),
			};

		/// <summary>
		/// ValidAuthorities goes back to an array because the V1 property is byte[][].
		/// </summary>
		public static Quanedex.ApplicationManagement.Configuration.V1.ApplicationType Map(ApplicationType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.ApplicationType
			{
				Name = value.Name,
				Product = value.Product,
				Icon = Map(value.Icon),
				FeedUrl = value.FeedUrls,
				ValidAuthority = value.ValidAuthorities.ToArray(),
				IgnoredRunningApplication = value.IgnoredRunningApplications,
				Metadata = Map(value.Metadata)
			};

		public static InstalledFileType Map(Quanedex.ApplicationManagement.Configuration.V1.InstalledFileType value)
			=> new InstalledFileType(value.path.Require(), value.hash.Require());

		public static Quanedex.ApplicationManagement.Configuration.V1.InstalledFileType Map(InstalledFileType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.InstalledFileType
			{
				hash = value.Hash,
				path = value.Path,
			};

		public static InstalledAdditionalFileType Map(Quanedex.ApplicationManagement.Configuration.V1.InstalledAdditionalFileType value)
			=> new InstalledAdditionalFileType(value.path.Require());

		public static Quanedex.ApplicationManagement.Configuration.V1.InstalledAdditionalFileType Map(InstalledAdditionalFileType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.InstalledAdditionalFileType
			{
				path = value.Path,
			};

		public static InstalledRegistryKeyType Map(Quanedex.ApplicationManagement.Configuration.V1.InstalledRegistryKeyType value)
			=> new InstalledRegistryKeyType(value.path.Require());

		public static Quanedex.ApplicationManagement.Configuration.V1.InstalledRegistryKeyType Map(InstalledRegistryKeyType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.InstalledRegistryKeyType
			{
				path = value.Path,
			};

		public static List<InstalledFileType> Map(List<Quanedex.ApplicationManagement.Configuration.V1.InstalledFileType> value)
			=> value?.Select(Map).ToList();

		public static List<Quanedex.ApplicationManagement.Configuration.V1.InstalledFileType> Map(List<InstalledFileType> value)
			=> value?.Select(Map).ToList();

		/// <summary>
		/// NoLauncher uses GetValueOrDefault, so a missing NoLauncher element reads as false.
		/// </summary>
		public static VersionInfoType Map(Quanedex.ApplicationManagement.Configuration.V1.VersionInfoType value)
		{
			var result = new VersionInfoType(
				currentVersion: value.CurrentVersion.Require(),
				currentChannel: value.CurrentChannel.Require())
			{
				LocalName = value.LocalName,
				NoLauncher = value.NoLauncher.GetValueOrDefault(),
				InstalledFiles = Map(value.InstalledFile),
			};

			// Items holds both kinds of additional entries in one list, in document order. The
			// cast in the first arm gives the switch expression the common result type
			// IInstalledAdditionalItem. Any other element type throws InvalidInputException. For
			// example, [file A, key B, file C] maps to model items in that same order.
			result.InstalledAdditionalItems = value.Items?.Select(
				x => x switch
				{
					Quanedex.ApplicationManagement.Configuration.V1.InstalledAdditionalFileType z => (IInstalledAdditionalItem)Map(z),
					Quanedex.ApplicationManagement.Configuration.V1.InstalledRegistryKeyType z => Map(z),
					_ => throw new InvalidInputException("Unbekannter Eintrag"),
				}).ToList();

			// Goes through the CommandType list overload, so an absent BeforeUninstall stays null.
			result.BeforeUninstall = Map(value.BeforeUninstall);

			return result;
		}

		/// <summary>
		/// False NoLauncher is written as null, which clears _NoLauncherSpecified and omits the
		/// element. Reading it back gives false again, so false and absent round-trip the same way.
		/// </summary>
		public static Quanedex.ApplicationManagement.Configuration.V1.VersionInfoType Map(VersionInfoType value)
		{
			var result = new Quanedex.ApplicationManagement.Configuration.V1.VersionInfoType
			{
				CurrentChannel = value.CurrentChannel,
				CurrentVersion = value.CurrentVersion,
				LocalName = value.LocalName.NonEmptyOrNull(),
				NoLauncher = value.NoLauncher ? true : null,
				InstalledFile = Map(value.InstalledFiles),
			};

			// The cast to object matches the V1 List<object>, whose element name the serializer
			// picks from the runtime type.
			result.Items = value.InstalledAdditionalItems?.Select(
				x => x switch
				{
					InstalledAdditionalFileType z => (object)Map(z),
					InstalledRegistryKeyType z => Map(z),
					_ => throw new InvalidInputException("Unbekannter Eintrag"),
				}).ToList();

			result.BeforeUninstall = Map(value.BeforeUninstall);

			return result;
		}

		public static TargetType Map(Quanedex.ApplicationManagement.Configuration.V1.TargetType value)
			=> new TargetType(value.path.Require());

		public static Quanedex.ApplicationManagement.Configuration.V1.TargetType Map(TargetType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.TargetType
			{
				path = value.Path,
			};

		public static List<TargetType> Map(List<Quanedex.ApplicationManagement.Configuration.V1.TargetType> value)
			=> value?.Select(Map).ToList();

		public static List<Quanedex.ApplicationManagement.Configuration.V1.TargetType> Map(List<TargetType> value)
			=> value?.Select(Map).ToList();

		/// <summary>
		/// Targets keeps the document order of the Target elements.
		/// </summary>
		public static TargetConfigurationType Map(Quanedex.ApplicationManagement.Configuration.V1.TargetConfigurationType value)
		{
			return new TargetConfigurationType
			{
				Targets = Map(value.Target),
			};
		}

		public static Quanedex.ApplicationManagement.Configuration.V1.TargetConfigurationType Map(TargetConfigurationType value)
		{
			return new Quanedex.ApplicationManagement.Configuration.V1.TargetConfigurationType
			{
				Target = Map(value.Targets),
			};
		}

		/// <summary>
		/// The hash goes through Require, while the signature is passed on unchanged and may be
		/// null.
		/// </summary>
		public static LoadedBlobType Map(Quanedex.ApplicationManagement.Configuration.V1.LoadedBlobType value)
			=> new LoadedBlobType(value.hash.Require(), value.signature);

		public static Quanedex.ApplicationManagement.Configuration.V1.LoadedBlobType Map(LoadedBlobType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.LoadedBlobType
			{
				hash = value.Hash,
				signature = value.Signature,
			};

		public static List<LoadedBlobType> Map(List<Quanedex.ApplicationManagement.Configuration.V1.LoadedBlobType> value)
			=> value?.Select(Map).ToList();

		public static List<Quanedex.ApplicationManagement.Configuration.V1.LoadedBlobType> Map(List<LoadedBlobType> value)
			=> value?.Select(Map).ToList();

		public static InProgressDownloadType Map(Quanedex.ApplicationManagement.Configuration.V1.InProgressDownloadType value) =>
			new InProgressDownloadType()
			{
				LoadedBlobs = Map(value.LoadedBlob)
			};

		public static Quanedex.ApplicationManagement.Configuration.V1.InProgressDownloadType Map(InProgressDownloadType value) =>
			new Quanedex.ApplicationManagement.Configuration.V1.InProgressDownloadType()
			{
				LoadedBlob = Map(value.LoadedBlobs)
			};

		/// <summary>
		/// A missing failSilently attribute means false.
		/// </summary>
		public static CommandType Map(Quanedex.ApplicationManagement.Configuration.V1.CommandType value)
			=> new CommandType(value.path.Require(), value.arguments)
			{
				FailSilently = value.failSilently ?? false,
			};

		/// <summary>
		/// Only true is written. False becomes null, which clears _failSilentlySpecified, so the
		/// attribute is left out. For example, FailSilently false round-trips as no attribute, then
		/// ?? false.
		/// </summary>
		public static Quanedex.ApplicationManagement.Configuration.V1.CommandType Map(CommandType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.CommandType
			{
				arguments = value.Arguments.NonEmptyOrNull(),
				path = value.Path,
				failSilently = value.FailSilently ? true : null,
			};

		public static List<CommandType> Map(List<Quanedex.ApplicationManagement.Configuration.V1.CommandType> value)
			=> value?.Select(Map).ToList();

		public static List<Quanedex.ApplicationManagement.Configuration.V1.CommandType> Map(List<CommandType> value)
			=> value?.Select(Map).ToList();
		
		/// <summary>
		/// Both Id and Version must pass Require; an agreement without either is not accepted as
		/// input.
		/// </summary>
		public static LegalAgreementType Map(Quanedex.ApplicationManagement.Configuration.V1.LegalAgreementType value)
			=> new LegalAgreementType(value.Id.Require(), value.Version.Require());

		public static Quanedex.ApplicationManagement.Configuration.V1.LegalAgreementType Map(LegalAgreementType value)
			=> new Quanedex.ApplicationManagement.Configuration.V1.LegalAgreementType
			{
				Id = value.Id,
				Version = value.Version,
			};

		public static List<LegalAgreementType> Map(List<Quanedex.ApplicationManagement.Configuration.V1.LegalAgreementType> value)
			=> value?.Select(Map).ToList();

		public static List<Quanedex.ApplicationManagement.Configuration.V1.LegalAgreementType> Map(List<LegalAgreementType> value)
			=> value?.Select(Map).ToList();
		
		/// <summary>
		/// Wraps the LegalAgreement list overload, so a missing list stays null inside a non-null
		/// container.
		/// </summary>
		public static AcceptedLegalAgreementsType Map(Quanedex.ApplicationManagement.Configuration.V1.AcceptedLegalAgreementsType value) =>
			new AcceptedLegalAgreementsType
			{
				LegalAgreements = Map(value.LegalAgreement)
			};

		public static Quanedex.ApplicationManagement.Configuration.V1.AcceptedLegalAgreementsType Map(AcceptedLegalAgreementsType value) =>
			new Quanedex.ApplicationManagement.Configuration.V1.AcceptedLegalAgreementsType
			{
				LegalAgreement = Map(value.LegalAgreements)
			};
	}
}
