// Stand-in for the framework's Core.Utils.UIEvents: UI events shared by screens and widgets.
using System;

namespace Core.Utils
{
    public static class UIEvents
    {
        public static event Action<InventoryItemAccessor> ItemEquipped;
        public static event Action MissionWidgetCreated;

        public static void SendItemEquipped(InventoryItemAccessor item)
        {
            if (ItemEquipped != null) ItemEquipped(item);
        }

        public static void SendMissionWidgetCreatedEvent()
        {
            if (MissionWidgetCreated != null) MissionWidgetCreated();
        }
    }
}
