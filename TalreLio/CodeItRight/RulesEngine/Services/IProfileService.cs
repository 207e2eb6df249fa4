/*
 * Declares the contract for managing rule profiles. It covers a collection of profiles plus two
 * separate selections, the current profile and the current IR profile. Each selection can be set
 * by display name or by index, and each has its own change event. Profiles can be created or
 * updated, saved, checked by name, published, cleared or closed.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;

namespace TalreLio.CodeItRight.RulesEngine.Services
{
    public interface IProfileService
    {
        /// <summary>
        /// Separate from IRProfileIndexChanged, so listeners can follow each selection
        /// independently.
        /// </summary>
        event EventHandler ProfileIndexChanged;
        event EventHandler IRProfileIndexChanged;

        RuleProfilesCollection Profiles { get; }
        RulesProfile CurrentProfile { get; }
        RulesProfile CurrentIRProfile { get; }

        Languages GetProfileLanguages(RulesProfile profile);
        string[] GetProfileNames();

        /// <summary>
        /// The base rules come either from an index or, in the next overload, directly as a rule
        /// collection.
        /// </summary>
        RulesProfile CreateNewOrUpdateProfile(string name, string description, string author, int baseProfileIndex);
        RulesProfile CreateNewOrUpdateProfile(string name, string description, string author, RulesCollection baseProfileRules);
        RulesCollection GetProfileRuleInstances(string displayName);
        RulesCollection GetProfileRuleInstancesFromFile(string fileName);

        void SaveCurrentProfile(RulesCollection rules);
        void SetCurrentIRProfile(string profileDisplayName);
        void SaveProfile(string profileName, RulesCollection rules);
        RulesCollection DefaultRuleInstances { get; }

        bool IsProfileNameUnique(string profileName);
        bool IsValidProfileName(string profileName);

        void SetCurrentProfile(string profileDisplayName);

        void SetCurrentProfile(int profileIndex);

        void SetCurrentIRProfile(int profileIndex);

        int CurrentProfileIndex { get; }
        int CurrentIRProfileIndex { get; }

        void Clear();
        void Close();
        void PublishProfiles(RulesProfile[] profiles);
    }
}
