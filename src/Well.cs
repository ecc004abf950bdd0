/*
 * Holds one well's id, sample name and HEX and FAM Ct values, and prints them to the console on
 * one line.
 */
using System;

namespace SolvoVel
{
    class Well
    {
        public string wellId;
        public string content = "";
        // Ct по каналам; 0 - нет Ct
        public float hex = 0;
        public float fam = 0;

        public Well(string wellId)
        {
            this.wellId = wellId;
        }

        public void printMe()
        {
            Console.WriteLine(wellId + " " + content + " HEX: " + hex + " FAM: " + fam);
        }
    }
}
