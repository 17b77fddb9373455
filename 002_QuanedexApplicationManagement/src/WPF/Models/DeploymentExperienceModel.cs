using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.WPF.SetupDeployment;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// Shows the steps of a setup's deployment experience one after another while it installs,
    /// each for its seconds, again from the start when it loops. A step's text may hold links
    /// written as [text](url).
    /// </summary>
    public class DeploymentExperienceModel : INotifyPropertyChanged
    {
        private static readonly Regex LinkRegex = new Regex(@"\[(?<text>[^\]]*)\]\((?<link>[^)]*)\)");

        private readonly DeploymentExperience _experience;
        private IEnumerable<DeploymentExperienceEntryModel> _entries = Array.Empty<DeploymentExperienceEntryModel>();

        public DeploymentExperienceModel(DeploymentExperience experience)
        {
            _experience = experience;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>The current step's text; a new collection per step.</summary>
        public IEnumerable<DeploymentExperienceEntryModel> Entries
        {
            get => _entries;
            private set
            {
                _entries = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Ends cancelled as soon as the token is cancelled.</summary>
        public async Task Run(CancellationToken ct)
        {
            do
            {
                foreach (var step in _experience.Steps)
                {
                    Entries = Parse(step.DisplayText);
                    await Task.Delay(TimeSpan.FromSeconds(step.DisplaySeconds), ct);
                }
            }
            while (_experience.Loop && _experience.Steps.Count > 0);
        }

        private static IEnumerable<DeploymentExperienceEntryModel> Parse(string text)
        {
            var entries = new List<DeploymentExperienceEntryModel>();
            var position = 0;
            foreach (Match match in LinkRegex.Matches(text))
            {
                if (match.Index > position)
                {
                    entries.Add(new DeploymentExperienceEntryModel(text.Substring(position, match.Index - position), null));
                }

                entries.Add(new DeploymentExperienceEntryModel(match.Groups["text"].Value, match.Groups["link"].Value));
                position = match.Index + match.Length;
            }

            if (position < text.Length)
            {
                entries.Add(new DeploymentExperienceEntryModel(text.Substring(position), null));
            }

            return entries;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
