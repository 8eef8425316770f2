/*
 * Bit flags that select trace categories. Bits 0–7 name kinds of operation, and bits 8–27 name
 * components. Several component groups reuse the same bit values, so their names overlap.
 */
using System;


namespace Shared.Core
{
    [Flags]
    public enum TraceFlags
    {
        Common = 0b_0000_0001,
        Measure = 0b_0000_0010,
        Arrange = 0b_0000_0100,
        Property = 0b_0000_1000,
        Panel = 0b_0001_0000,
        /// <summary>
        /// Sets all of bits 0–7, which includes three bits that have no name of their own above
        /// Panel.
        /// </summary>
        AllFunctions = 0b_1111_1111,

        /// <summary>
        /// These values equal Ledger, LedgerItem and Schedule, so a flag test for one also matches
        /// the other.
        /// </summary>
        Control = 0b_0001_0000_0000_0000,
        ControlItem = 0b_0010_0000_0000_0000,
        ControlPanel = 0b_0100_0000_0000_0000,
        /// <summary>
        /// AllComponents covers bits 8–27 and All covers bits 0–27, so every named flag falls
        /// inside All.
        /// </summary>
        AllComponents = 0b_0000_1111_1111_1111_1111_1111_0000_0000,
        All = 0b_0000_1111_1111_1111_1111_1111_1111_1111,

        Calendar = 0b_0000_0001_0000_0000,
        AppointmentItem = 0b_0000_0010_0000_0000,
        Day = 0b_0000_0100_0000_0000,
        Header = 0b_0000_1000_0000_0000,
        Ledger = 0b_0001_0000_0000_0000,
        LedgerItem = 0b_0010_0000_0000_0000,
        Schedule = 0b_0100_0000_0000_0000,
        ScheduleHeader = 0b_1000_0000_0000_0000,
        ScheduleHeaderItem = 0b_0000_0001_0000_0000_0000_0000,
        TimeslotItem = 0b_0000_0010_0000_0000_0000_0000,
        AppointmentPanel = 0b_0000_0100_0000_0000_0000_0000,
        Appointment = 0b_0000_1000_0000_0000_0000_0000,
        PanelPazzling = 0b_0001_0000_0000_0000_0000_0000,
        Others = 0b_0010_0000_0000_0000_0000_0000,
        Visitor = 0b_0100_0000_0000_0000_0000_0000,
        Reservation = 0b_1000_0000_0000_0000_0000_0000,

        /// <summary>
        /// Layout equals Calendar, and LayoutItem and Equipment both equal AppointmentItem (bit 9).
        /// </summary>
        Layout = 0b_0000_0001_0000_0000,
        LayoutItem = 0b_0000_0010_0000_0000,
        Equipment = 0b_0000_0010_0000_0000,
    }
}
