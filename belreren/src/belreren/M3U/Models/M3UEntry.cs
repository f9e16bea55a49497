/*
 * Holds one playlist stream for WPF binding: its parsed M3U attributes, stream and logo settings
 * and favourite state. Index, Logo, FavoriteVisibility and IsFavorite raise change notifications
 * through NotifyPropertyBase so bound views refresh, while every other property is a plain
 * auto-property. Link and ImageUrl are aliases backed by Url and LogoUrl, so either name reads and
 * writes the same value. Clone builds a new entry that shares reference-typed values with the
 * original.
 */
using belreren.Notify;
using System.Windows;
using System.Windows.Media;

namespace belreren.M3U.Models
{
    public class M3UEntry : NotifyPropertyBase
    {
        private ImageSource _logo;
        private bool _isFavorite;
        /// <summary>
        /// Starts at 1, so an entry never given a position reports 1 rather than 0.
        /// </summary>
        private int _index = 1;
        /// <summary>
        /// Collapsed by default, so the favourite marker stays hidden until a caller sets it.
        /// </summary>
        private Visibility _favoriteVisibility = Visibility.Collapsed;

        public M3UEntry()
        {
        }

        public int Index
        {
            get => _index;
            // Notifies on every assignment, even when the value is unchanged, unlike
            // FavoriteVisibility and IsFavorite.
            set
            {
                _index = value;
                OnPropertyRaised(LocalizedText.alh(-147273819));
            }
        }

        public string Title { get; set; }
        public string Url { get; set; }
        public string LogoUrl { get; set; }
        public string Id { get; set; }
        public string StreamType { get; set; }
        public string SubtitlePath { get; set; }
        public string Protocol { get; set; }
        public int UseHttpTmpLink { get; set; }
        public int HasFiles { get; set; }
        public string Description { get; set; }
        public string IsSeries { get; set; }
        public int[] Series { get; set; }
        public string GenreId { get; set; }
        public double LogoSize { get; set; }
        public string UserAgent { get; set; }
        public string Referrer { get; set; }
        /// <summary>
        /// A catch-up programme's end (Unix time), which picks its guide entry.
        /// </summary>
        public long StopTimeTimestamp { get; set; }
        public ImageSource Logo
        {
            get => _logo;
            // Notifies on every assignment, so assigning the same image again still makes bound
            // controls re-read it.
            set
            {
                _logo = value;
                OnPropertyRaised(LocalizedText.alh(-147273807));
            }
        }
        /// <summary>
        /// Has no change notification, so bound views only pick up its value when they first read
        /// it.
        /// </summary>
        public Visibility LogoVisible { get; set; }

        public UrlTypeEnum UrlType { get; set; }

        /// <summary>
        /// The M3U fields. Link is the stream's Url and ImageUrl its LogoUrl under their M3U names.
        /// </summary>
        public string Group { get; set; }
        public string Link { get => Url; set => Url = value; }
        public string ImageUrl { get => LogoUrl; set => LogoUrl = value; }
        public string TvgId { get; set; }
        public string TvgName { get; set; }
        public string EpgUrl { get; set; }
        public string CatchupType { get; set; }
        public string CatchupDays { get; set; }
        public string CatchupSource { get; set; }

        public Visibility FavoriteVisibility
        {
            get => _favoriteVisibility;
            set
            {
                // Equal values are skipped, so setting Collapsed twice raises at most one
                // notification.
                if (value != _favoriteVisibility)
                {
                    _favoriteVisibility = value;
                    OnPropertyRaised(LocalizedText.alh(-147273798));
                }
            }
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set
            {
                // Like FavoriteVisibility, only a real change from false to true or back raises a
                // notification.
                if (value != _isFavorite)
                {
                    _isFavorite = value;
                    OnPropertyRaised(LocalizedText.alh(-147273771));
                }
            }
        }

        /// <summary>
        /// Creates a shallow copy of this M3UEntry instance.
        /// </summary>
        /// <returns>A new M3UEntry with duplicated property values.</returns>
        public M3UEntry Clone()
        {
            // Goes through the setters, so Index and Logo always notify on the new object, while
            // FavoriteVisibility and IsFavorite notify only when they differ from their defaults.
            // Series and Logo refer to the same objects as this entry. Link and ImageUrl follow
            // through Url and LogoUrl. Group, TvgId, TvgName, EpgUrl, the catch-up fields and
            // StopTimeTimestamp are not copied and stay at their defaults.
            return new M3UEntry
            {
                Index = this.Index,
                Title = this.Title,
                Url = this.Url,
                LogoUrl = this.LogoUrl,
                LogoSize = this.LogoSize,
                Logo = this.Logo,
                LogoVisible = this.LogoVisible,
                Id = this.Id,
                StreamType = this.StreamType,
                Protocol = this.Protocol,
                IsSeries = this.IsSeries,
                UseHttpTmpLink = this.UseHttpTmpLink,
                HasFiles = this.HasFiles,
                Description = this.Description,
                SubtitlePath = this.SubtitlePath,
                UserAgent = this.UserAgent,
                Referrer = this.Referrer,
                Series = this.Series,
                GenreId = this.GenreId,
                UrlType = this.UrlType,
                FavoriteVisibility = this.FavoriteVisibility,
                IsFavorite = this.IsFavorite
            };
        }

        /// <summary>
        /// WPF item controls without a data template display this text, so lists show the entry's
        /// Title.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
