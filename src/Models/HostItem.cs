using System.ComponentModel;
using System.Runtime.CompilerServices;
using MouseCrossingUI.Utils;

namespace MouseCrossingUI.Models
{
    /// <summary>
    /// One host thumbnail on the layout canvas. Direction is the slot the layout states arrange
    /// (LEFT/MIDDLE/RIGHT, or 1/2/3 top to bottom), ChannelIndex the host's index at the service.
    /// </summary>
    public class HostItem : INotifyPropertyChanged
    {
        public const int LEFT = 1;
        public const int MIDDLE = 2;
        public const int RIGHT = 3;

        private HostInfo hostInfo;
        private double width;
        private double height;
        private double left;
        private double top;

        public HostItem(HostInfo hostInfo)
        {
            this.hostInfo = hostInfo;
            Direction = hostInfo.position;
            ChannelIndex = hostInfo.index;
            IsLocalHost = hostInfo.isLocalHost != 0;
            Name = hostInfo.name;
        }

        public int Direction { get; set; }
        public int ChannelIndex { get; set; }
        public bool IsLocalHost { get; set; }
        public string Name { get; set; }
        public bool isDragging { get; set; }

        public double Width
        {
            get { return width; }
            set { width = value; OnPropertyChanged(); }
        }

        public double Height
        {
            get { return height; }
            set { height = value; OnPropertyChanged(); }
        }

        public double Left
        {
            get { return left; }
            set { left = value; OnPropertyChanged(); }
        }

        public double Top
        {
            get { return top; }
            set { top = value; OnPropertyChanged(); }
        }

        // 缩略图当前中心点
        public CanvasPoint centerPoint
        {
            get { return new CanvasPoint(Left + Width / 2, Top + Height / 2); }
        }

        /// <summary>
        /// The host as the service knows it, with the slot and channel the thumbnail has now.
        /// </summary>
        public HostInfo GetHostInfo()
        {
            HostInfo info = hostInfo;
            info.position = Direction;
            info.index = (byte)ChannelIndex;
            return info;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
