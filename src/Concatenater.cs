/*
 * Collects non-empty strings, appending them with Add or prepending them with Push, while keeping
 * a running total of their characters. Concatenate then copies every piece, in list order, into
 * one buffer of exactly that total size.
 */
using System;
using System.Collections.Generic;

namespace SolraRix
{
    public class Concatenater
    {
        //Variables and Object Initialization
        List<string> Items = new List<string>();
        /// <summary>
        /// This is the total number of characters across all stored pieces. Concatenate sizes its
        /// buffer from it, so any change to Items must update it too.
        /// </summary>
        long count = 0;

        //Constructor
        public Concatenater() { }

        //Managment Logic
        public void Add(string item)
        {
            // Null and empty strings are dropped, so they add nothing to the count and do not
            // appear in Lines.
            if (item != null && item.Length != 0)
            {
                count += item.Length;
                this.Items.Add(item);
            }
        }
        public void Push(string item)
        {
            if (item != null && item.Length != 0)
            {
                count += item.Length;
                // Inserting at index 0 puts the piece first: Add("b") then Push("a") concatenates
                // to "ab".
                this.Items.Insert(0, item);
            }
        }
        public void Reset()
        {
            count = 0;
            Items.Clear();
        }
        public string Concatenate()
        {
            // With nothing stored, it returns early instead of allocating a zero-length buffer.
            if (count == 0)
            {
                return string.Empty;
            }
            char[] array = new char[count];
            int index = 0;
            int position = 0;
            
            while (index < Items.Count)
            {
                for (int i = 0; i < Items[index].Length; i++)
                {
                    array[position] = Items[index][i];
                    position++;
                }
                index++;
            }
            return new string(array, 0, array.Length);
        }
        //End Managment Logic

        //Getter And Setter Method
        public long Count
        {
            get
            {
                return count;
            }
        }
        public int Lines
        {
            get
            {
                return Items.Count;
            }
        }
    }
}
