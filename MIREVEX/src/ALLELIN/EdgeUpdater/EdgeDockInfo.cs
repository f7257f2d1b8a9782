/*
 * Holds one dock's identifiers and text fields; the two StringBuilders start empty with capacities
 * 16 and 64, and can still grow past those.
 */
using System;
using System.Text;

namespace ALLELIN.EdgeUpdater
{
    public class EdgeDockInfo
    {
        public UInt32 Flags;
        public UInt32 ID;
        public UInt32 Type;
        public System.Text.StringBuilder ChargerSN = new System.Text.StringBuilder(16);
        public System.Text.StringBuilder Description = new System.Text.StringBuilder(64);
        public UInt32 LocalId;
    };
}
