/*
 * Value naming a pony item by name and color index, with a "name:colorId" text form and equality
 * on both fields, so it can serve as a hash set key.
 */
using System;
using Assets.Code.Screens;

namespace Assets.Code.Pony
{
    public struct PonyItemData
    {
        public string name;
        public int colorId;

        public PonyItemData(string name, int colorId)
        {
            this.name = name;
            this.colorId = colorId;
        }

        public PonyItemData(string serialized)
        {
            // Expects the serialize format: "galva_1:3" yields name galva_1 and color 3, while a
            // missing colon or a non-integer color throws.
            var parts = serialized.Split(':');
            this.name = parts[0];
            this.colorId = int.Parse(parts[1]);
        }

        public PonyItemData(PonyCustomizeScreen.ItemWithColor item)
        {
            this.name = item.item.name;
            this.colorId = item.colorData.index;
        }

        public string serialize()
        {
            return name + ":" + colorId;
        }

        public bool Equals(PonyItemData other)
        {
            return string.Equals(name, other.name) && colorId == other.colorId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is PonyItemData && Equals((PonyItemData) obj);
        }

	    public override int GetHashCode()
	    {
	        unchecked
	        {
	            // Combines the name hash, or 0 for a null name, with colorId; unchecked lets the
	            // multiplication wrap around.
	            return ((name != null ? name.GetHashCode() : 0)*397) ^ colorId;
	        }
	    }
    }
}
