/*
 * Designer asset for deed cheats. In the Inspector a designer can pick three deeds from DeedList,
 * toggle deed highlighting, and toggle forcing lists of three-star objective types and met deaths.
 * Each public getter returns a fixed off value (false, DeedList.None or an empty sequence) rather
 * than the serialized field. Code that consults this asset therefore sees every deed cheat as
 * inactive, whatever the asset holds.
 */
using System.Collections.Generic;
using System.Linq;
using Scaffold.Designer;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentafen.Reigns.Jalnenor
{
    [CreateAssetMenu(menuName = "Reigns/Designer Variables/Deeds Cheats", fileName = "DeedsCheats")]
    public class DeedsCheats : DesignerVariables
    {
        public override string Category => "Cheats";
        public override string Title => "Deeds";

        [SerializeField]
        private bool forceDeedSelection = default;

        [SerializeField]
        private DeedList deed1 = default;
        [SerializeField]
        private DeedList deed2 = default;
        [SerializeField]
        private DeedList deed3 = default;

        [SerializeField]
        private bool forceDeedHighlight = default;
        /// <summary>
        /// Each toggle pairs with a list below: setThreeStarDeeds with threeStarDeeds, and
        /// setDeathsMet with deathsMet. The list fields are declared with default, which is null
        /// for a List in C#.
        /// </summary>
        [SerializeField]
        private bool setThreeStarDeeds = default;

        [SerializeField]
        private bool setDeathsMet = default;

        [SerializeField]
        private List<ObjectiveType> threeStarDeeds = default;
        [SerializeField]
        private List<DeathType> deathsMet = default;

        /// <summary>
        /// ForceDeedSelection is written as a full get block, yet like the expression-bodied
        /// getters it returns a constant false.
        /// </summary>
        public bool ForceDeedSelection
        {
            get
            {
                return false;
            }
        }

        public DeedList Deed1 => DeedList.None;
        public DeedList Deed2 => DeedList.None;
        public DeedList Deed3 => DeedList.None;

        public bool ForceDeedHighlight => false;
        public bool SetThreeStarDeeds => false;

        public bool SetDeathsMet => false;

        /// <summary>
        /// Enumerable.Empty gives callers a non-null sequence with no items, so a foreach over
        /// ThreeStarDeeds or DeathsMet runs no iterations and needs no null check.
        /// </summary>
        public IEnumerable<ObjectiveType> ThreeStarDeeds => Enumerable.Empty<ObjectiveType>();
        public IEnumerable<DeathType> DeathsMet => Enumerable.Empty<DeathType>();

        /// <summary>
        /// Unity stores a serialized enum as its underlying int, so the values saved in deed1 to
        /// deed3 refer to positions in this list. Inserting or reordering entries shifts which deed
        /// those saved values name. None is 0, which is the value default gives the fields.
        /// </summary>
        public enum DeedList { None, TheMagical, TheSleuth, TheFateful, TheTreacherous, TheVermin, TheHeadhunter, TheLightbringer,
            TheBathed, TheCultist, TheParent, TheInked, TheAngler, TheWereJalnenor, TheShedder, TheSwiftFooted, TheEnterprising,
            TheGullible, TheEnduring, TheGold, TheCardShark, TheFeral, TheMellow, TheSceptic, TheSquire, TheDesheller,
            TheHomewrecker, TheHandy, TheGravedigger, TheEquine, TheCounsellor, TheCapped, TheGuineaPig, TheWishful,
            TheHourglass, TheIntoxicated, TheHumble, TheLusty, TheGastronomical, TheComical, TheTragic, TheRoaming,
            TheWild, TheGreedy, TheTearJerker, TheButcher, TheBrave, TheGregarious, TheShady, TheDuellist, TheIndustrious,
            TheMortal }
    }
}
