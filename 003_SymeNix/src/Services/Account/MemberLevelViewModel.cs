/*
 * Bindable model grouping a member's level, streak and star data; the PropertyChanged attribute
 * adds change notification to its auto-properties.
 */
using PropertyChanged;
using System;
using System.Collections.Generic;
using SymeNix.Models;
using SymeNix.Common.Enumerations;

namespace SymeNix.Services.Account
{
    [AddINotifyPropertyChangedInterface]
    public class MemberLevelViewModel
    {
        public long MembershipLevelID { get; set; }

        public int TanningStreak { get; set; }

        public DateTime? MembershipLevelAcquiredDate { get; set; }

        public List<MemberStars> MemberStars { get; set; }

        public MemberLevel MemberLevel { get; set; }
    }
}
