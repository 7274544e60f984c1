/*
 * Builds a lookup from lowercase key names to USB HID keyboard usage IDs, filling a public
 * hashtable once in the constructor so callers fetch a key's code by indexing Table with its name.
 */
namespace HID_Configuration_Editor
{
    public class HIDTable
    {
        /// <summary>
        /// Keys are strings and values are boxed ints; lookups are case-sensitive, and an unknown
        /// name yields null from the indexer.
        /// </summary>
        public System.Collections.Hashtable Table;
        
        public HIDTable()
        {
                // Add throws ArgumentException on a duplicate key, so the aliases below use
                // distinct names that share a code.
                Table = new System.Collections.Hashtable();
                // Letters run consecutively: "a" is 4, so "z" is 4 + 25 = 29.
                Table.Add("a",4);
                Table.Add("b",5);
                Table.Add("c",6);
                Table.Add("d",7);
                Table.Add("e",8);
                Table.Add("f",9);
                Table.Add("g",10);
                Table.Add("h",11);
                Table.Add("i",12);
                Table.Add("j",13);
                Table.Add("k",14);
                Table.Add("l",15);
                Table.Add("m",16);
                Table.Add("n",17);
                Table.Add("o",18);
                Table.Add("p",19);
                Table.Add("q",20);
                Table.Add("r",21);
                Table.Add("s",22);
                Table.Add("t",23);
                Table.Add("u",24);
                Table.Add("v",25);
                Table.Add("w",26);
                Table.Add("x",27);
                Table.Add("y",28);
                Table.Add("z",29);
                // Digits start at "1" = 30, and "0" follows "9" at 39.
                Table.Add("1",30);
                Table.Add("2",31);
                Table.Add("3",32);
                Table.Add("4",33);
                Table.Add("5",34);
                Table.Add("6",35);
                Table.Add("7",36);
                Table.Add("8",37);
                Table.Add("9",38); 
                Table.Add("0",39);
                // Function keys are written in hex: "f1" is 0x3A (58) through "f12" at 0x45 (69).
                Table.Add("f1",0x3A);
                Table.Add("f2",0x3B);
                Table.Add("f3",0x3C);
                Table.Add("f4",0x3D);
                Table.Add("f5",0x3E);
                Table.Add("f6",0x3F);
                Table.Add("f7",0x40);
                Table.Add("f8",0x41);
                Table.Add("f9",0x42);
                Table.Add("f10",0x43);
                Table.Add("f11",0x44);
                Table.Add("f12",0x45);
                // Aliases share codes: "return" and "enter" both give 40 (0x28), "esc" and
                // "escape" 41, "delete" and "del" 0x4C.
                Table.Add("return",40);
                Table.Add("enter",0x28);
                Table.Add("esc",41);
                Table.Add("escape",41);
                Table.Add("backspace",42);
                Table.Add("tab",43);
                Table.Add("space",44);
                Table.Add("-",45);
                Table.Add(",",54);
                Table.Add(".",55);
                Table.Add("+",0x57);
                Table.Add("prtscrn", 0x46);
                Table.Add("scrolllock",0x47);
                Table.Add("pause",0x48);
                Table.Add("insert",0x49);
                Table.Add("home",0x4a);
                Table.Add("pageup",0x4b);
                Table.Add("delete",0x4c);
                Table.Add("del",0x4c);
                Table.Add("end",0x4d);
                Table.Add("pagedown",0x4e);
                // Arrow keys run right 0x4F, left, down, up 0x52.
                Table.Add("rightarrow",0x4f);
                Table.Add("leftarrow",0x50);
                Table.Add("downarrow",0x51);
                Table.Add("uparrow",0x52);
        }
    }
}
