/*
 * Maps suffix strings, loaded from the resource table by numeric id, to group numbers from 1 to
 * 69. It also supplies a separate list of 40 labels from the same table. The static constructor
 * fills the map once, before the class is first used. TryMatchSuffix then scans that map for the
 * first key that ends the given text and reports the key and its group. LoadLabels does not read
 * the map; it builds a new array on each call.
 */
namespace SuffixLookup
{
    internal class SuffixTable
    {
        /// <summary>
        /// Holds 80 keys spread over 69 group numbers. Groups 1 to 8, 10, 12 and 35 each have two
        /// keys and every other group has one, so a group number does not identify a single suffix.
        /// It is written only by the static constructor and read only by TryMatchSuffix.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string,int> suffixes;
        
        /// <summary>
        /// Runs once per application domain before the first use of the class. Dictionary.Add
        /// throws if a key is null or already present, so two resource ids that return the same
        /// string make the type fail to initialize. Every later access to the class then throws
        /// TypeInitializationException.
        /// </summary>
        static SuffixTable() {
            suffixes = new System.Collections.Generic.Dictionary<string,int>();
            
            // Keys that share a group are added next to each other, and the blank lines separate
            // the groups. The value, not the resource id, is what TryMatchSuffix reports.
            suffixes.Add(AppResources.ResourceStrings.Get(65984), 1);
            suffixes.Add(AppResources.ResourceStrings.Get(65992), 1);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66002), 2);
            suffixes.Add(AppResources.ResourceStrings.Get(66010), 2);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66020), 3);
            suffixes.Add(AppResources.ResourceStrings.Get(66028), 3);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66038), 4);
            suffixes.Add(AppResources.ResourceStrings.Get(66046), 4);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66056), 5);
            suffixes.Add(AppResources.ResourceStrings.Get(66066), 5);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66074), 6);
            suffixes.Add(AppResources.ResourceStrings.Get(66084), 6);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66092), 7);
            suffixes.Add(AppResources.ResourceStrings.Get(66100), 7);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66110), 8);
            suffixes.Add(AppResources.ResourceStrings.Get(66118), 8);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66128), 9);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66138), 10);
            suffixes.Add(AppResources.ResourceStrings.Get(66146), 10);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66156), 11);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66166), 12);
            suffixes.Add(AppResources.ResourceStrings.Get(66176), 12);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66184), 13);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66194), 14);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66204), 15);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66214), 16);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66224), 17);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66234), 18);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66244), 19);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66254), 20);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66264), 21);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66274), 22);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66284), 23);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66296), 24);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66306), 25);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66316), 26);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66326), 27);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66336), 28);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66346), 29);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66356), 30);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66366), 31);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66376), 32);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66386), 33);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66396), 34);
            
            // Group 35 has two keys, and group 36 follows with no blank line; each keeps its own
            // number.
            suffixes.Add(AppResources.ResourceStrings.Get(66406), 35);
            suffixes.Add(AppResources.ResourceStrings.Get(66416), 35);
            suffixes.Add(AppResources.ResourceStrings.Get(66424), 36);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66434), 37);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66444), 38);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66454), 39);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66464), 40);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66474), 41);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66484), 42);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66494), 43);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66504), 44);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66514), 45);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66524), 46);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66534), 47);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66544), 48);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66554), 49);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66564), 50);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66574), 51);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66584), 52);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66594), 53);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66604), 54);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66614), 55);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66626), 56);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66640), 57);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66652), 58);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66664), 59);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66676), 60);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66688), 61);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66700), 62);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66712), 63);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66724), 64);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66736), 65);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66748), 66);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66760), 67);
            
            suffixes.Add(AppResources.ResourceStrings.Get(66772), 68);
            
            // The last group number is 69, so any index returned on success lies between 1 and 69.
            suffixes.Add(AppResources.ResourceStrings.Get(66784), 69);
        }
        
        /// <summary>
        /// Returns a new array on each call, so a caller can change its copy without affecting
        /// others. Slot i always holds the string for the same fixed resource id, for i from 0 to
        /// 39. The slots have no link to the group numbers in the suffix map.
        /// </summary>
        public static string[] LoadLabels() {
            string[] labels = new string[40];
            labels[0] = AppResources.ResourceStrings.Get(66796);
            labels[1] = AppResources.ResourceStrings.Get(66818);
            labels[2] = AppResources.ResourceStrings.Get(66840);
            labels[3] = AppResources.ResourceStrings.Get(66864);
            labels[4] = AppResources.ResourceStrings.Get(66898);
            labels[5] = AppResources.ResourceStrings.Get(66918);
            labels[6] = AppResources.ResourceStrings.Get(66940);
            labels[7] = AppResources.ResourceStrings.Get(66960);
            labels[8] = AppResources.ResourceStrings.Get(66984);
            labels[9] = AppResources.ResourceStrings.Get(67006);
            labels[10] = AppResources.ResourceStrings.Get(67030);
            labels[11] = AppResources.ResourceStrings.Get(67054);
            labels[12] = AppResources.ResourceStrings.Get(67076);
            labels[13] = AppResources.ResourceStrings.Get(67100);
            labels[14] = AppResources.ResourceStrings.Get(67120);
            labels[15] = AppResources.ResourceStrings.Get(67138);
            labels[16] = AppResources.ResourceStrings.Get(67166);
            labels[17] = AppResources.ResourceStrings.Get(67190);
            labels[18] = AppResources.ResourceStrings.Get(67214);
            labels[19] = AppResources.ResourceStrings.Get(67234);
            labels[20] = AppResources.ResourceStrings.Get(67256);
            labels[21] = AppResources.ResourceStrings.Get(67274);
            labels[22] = AppResources.ResourceStrings.Get(67306);
            labels[23] = AppResources.ResourceStrings.Get(67322);
            labels[24] = AppResources.ResourceStrings.Get(67352);
            labels[25] = AppResources.ResourceStrings.Get(67376);
            labels[26] = AppResources.ResourceStrings.Get(67392);
            labels[27] = AppResources.ResourceStrings.Get(67418);
            labels[28] = AppResources.ResourceStrings.Get(67444);
            labels[29] = AppResources.ResourceStrings.Get(67466);
            labels[30] = AppResources.ResourceStrings.Get(67494);
            labels[31] = AppResources.ResourceStrings.Get(67516);
            labels[32] = AppResources.ResourceStrings.Get(67542);
            labels[33] = AppResources.ResourceStrings.Get(67566);
            labels[34] = AppResources.ResourceStrings.Get(67588);
            labels[35] = AppResources.ResourceStrings.Get(67608);
            labels[36] = AppResources.ResourceStrings.Get(67634);
            labels[37] = AppResources.ResourceStrings.Get(67658);
            labels[38] = AppResources.ResourceStrings.Get(67678);
            labels[39] = AppResources.ResourceStrings.Get(67696);
            return labels;
        }
        
        public static bool TryMatchSuffix(string text, out string suffix, out int index) {
            // Null and empty text are rejected before the scan because EndsWith would throw on a
            // null receiver. Both cases give suffix null, index -1 and false.
            if (string.IsNullOrEmpty(text)) {
                suffix = null;
                index = -1;
                return false;
            }
            // The scan returns on the first match in the dictionary's enumeration order, not the
            // longest match. If one key is itself a suffix of another, which key and group is
            // reported depends on that order.
            foreach (string key in suffixes.Keys) {
                // This overload of EndsWith compares using the current culture, so the result can
                // differ between cultures. For example, text ending in a key that was added with
                // value 2 gives that key, index 2 and true.
                if (text.EndsWith(key)) {
                    suffix = key;
                    // Reads the group number back by the matched key; this lookup cannot miss
                    // because the key came from the same dictionary.
                    index = suffixes[suffix];
                    return true;
                }
            }
            // No key ends the text, so the outputs get the same values as for empty input: null,
            // -1 and false.
            suffix = null;
            index = -1;
            return false;
        }
    }
}
