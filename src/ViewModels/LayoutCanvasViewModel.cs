/*
 * Loads the host layout from the native service, turns it into HostItem thumbnails, and writes
 * changed positions back after a drag. Loaded runs RequestData through the ready guard.
 * RequestData copies HostInfo records out of unmanaged memory and hands them to SetLayoutInfo,
 * which picks an ILayoutState by case id, rebuilds hostItems on the UI dispatcher and then
 * switches state. A drag must go StartDrag, Dragging, EndDrag: StartDrag snapshots the layout type
 * and channel/direction keys, Dragging clamps movement and lets the state react, and EndDrag
 * compares against the snapshot. Only a changed layout refills Pos1Index to Pos3Index and goes to
 * LayoutTimer, whose callback sends it through RpcSetLayoutInfo.
 */
using GalvorioPCSoft.Common.Crossing;
using MouseCrossingUI.CrossingDrag;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MouseCrossingUI.ViewModels
{
    /// <summary>
    /// Holds the thumbnails for the hosts around this device and hands drawing and drag rules to
    /// the current ILayoutState. hostItemsLock guards hostItems and the thumbnails' geometry.
    /// </summary>
    public class LayoutCanvasViewModel 
    {
        private readonly object hostItemsLock = new object();
        private ObservableCollection<HostItem> hostItems;
        private ILayoutState currentLayoutState;
        /// <summary>
        /// Not assigned in this class, yet every service call here passes it, so it must hold the
        /// right device before Loaded runs.
        /// </summary>
        public uint DeviceID;
        /// <summary>
        /// Replaced on each RequestData that finds at least one host; a zero count leaves the
        /// previous array in place.
        /// </summary>
        public HostInfo[] HostList;

        // 画布宽度
        public double CanvasWidth { get; set; }
        // 画布高度
        public double CanvasHeight { get; set; }
        // 画布中心点
        public CanvasPoint CanvasCenter { get; set; }

        // 最大横、纵布局主机数量
        public const uint MAX_HOST_COUNT = 3;

        /// <summary>
        /// Channel index sent to the service for each of the three positions. 4 marks a position
        /// that no thumbnail sits at.
        /// </summary>
        private byte Pos1Index = 4;
        private byte Pos2Index = 4;
        private byte Pos3Index = 4;
        /// <summary>
        /// Count of hosts with isShow set in the last SetLayoutInfo call; it is updated even when
        /// that call is then ignored.
        /// </summary>
        private int HostNum;
        private LayoutCanvas layoutCanvas;
        private UITimer LayoutTimer;
        /// <summary>
        /// Keys of the form ChannelIndex * DECIMAL_VAL + Direction, captured when a drag starts.
        /// </summary>
        List<int> hostsInfoBeforeDrag = new List<int>(CommonType.MAX_HOST_NUM);

        /// <summary>
        /// Localized labels that replace a host record whose name is "Host".
        /// </summary>
        private const String MYHOST_CN = "本机";
        private const String MYHOST_US = "This Device";

        public LayoutCanvasViewModel(LayoutCanvas layoutCanvas, double width, double height)
        {
            this.layoutCanvas = layoutCanvas;

            // 界面布局信息初始为空
            hostItems = new ObservableCollection<HostItem>();
            //界面展示无主机 
            currentLayoutState = new NoneHostState();

            // 设置画布大小等数据
            CanvasWidth = width;
            // Height is stored one less than given, the same as in SetCanvasSize, so both paths
            // yield the same center.
            CanvasHeight = height - 1;
            CanvasCenter = new CanvasPoint(CanvasWidth / 2, CanvasHeight / 2);

            LayoutTimer = new UITimer(CommonType.LAYOUT_DELAY_TIME, (s, e) =>
            {
                // Convert.ToByte throws OverflowException for -1, so the none layout is sent as
                // case id 10; any other type is sent as is, for example three horizontal as 3.
                int caseId = (currentLayoutState.GetLayoutType() == CommonType.HOST_LAYOUT_TYPE_NONE) ?
                    10 : currentLayoutState.GetLayoutType();
                CrossingServiceHelper.WhenServiceReadyRunNoRet(
                          LoadDll.RpcSetLayoutInfo, DeviceID, Convert.ToByte(caseId), Pos1Index, Pos2Index, Pos3Index);
            });
        }

        public void Loaded()
        {
            // If the service is not ready at this moment, RequestData is skipped after one wait
            // and nothing is loaded.
            CrossingServiceHelper.WhenServiceReadyRunNoRet(RequestData);
        }

        /// <summary>
        /// request layout info
        /// </summary>
        public void RequestData()
        {
            string currentCulture = Thread.CurrentThread.CurrentUICulture.Name;
            var currentDict = Util.GetCurrentResourceDictionary();

            LoggerManager.WriteInfo($"LayoutCanvasViewModel_DeviceId:{DeviceID}");

            // The unmanaged buffer has room for four HostInfo records and is freed on both the
            // zero-count return and after the copy.
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HostInfo)) * 4);
            LoggerManager.WriteInfo($"RpcGetHostCount START:{DeviceID}");
            int hostCount = LoadDll.RpcGetHostCount(DeviceID);
            // With no hosts, the method returns early, leaving HostList, the thumbnails and the
            // state untouched.
            if(hostCount == 0)
            {
                Marshal.FreeHGlobal(buffer);
                return;
            }
            LoggerManager.WriteInfo($"RpcGetHostCount END:{DeviceID}");

            LoggerManager.WriteInfo("RpcGetHostList START");
            LoadDll.RpcGetHostList(DeviceID, buffer, hostCount);
            HostList = new HostInfo[hostCount];
            for (int i = 0; i < hostCount; i++)
            {
                // The i-th record starts i * SizeOf(HostInfo) bytes after the buffer start, so
                // record 2 lies at buffer plus twice the record size.
                IntPtr record = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(HostInfo)) * i);
                HostList[i] = (HostInfo)Marshal.PtrToStructure(record, typeof(HostInfo));
                LoggerManager.WriteInfo($"chanel {i} position:{HostList[i].position}");

                if(HostList[i].name.Equals("Host"))
                {
                    // Only the zh-CN UI culture gets the Chinese label; every other culture gets
                    // the English one.
                    if(currentCulture == "zh-CN")
                    {
                        HostList[i].name = MYHOST_CN;
                    }
                    else
                    {
                        HostList[i].name = MYHOST_US;
                    }
                }
            }
            Marshal.FreeHGlobal(buffer);

            // The layout case id is read from the first record only.
            int caseId = HostList[0].layoutCaseId;

            LoggerManager.WriteInfo($"CaseId:{HostList[0].layoutCaseId}");

            SetLayoutInfo(caseId, HostList);
        }

        public void Unloaded()
        {

        }

        // 设置画布大小
        public void SetCanvasSize(double width, double height)
        {
            CanvasWidth = width;
            CanvasHeight = height - 1;
            CanvasCenter = new CanvasPoint(CanvasWidth / 2, CanvasHeight / 2);

            // The current state is handed the view model again after the new size is stored, so it
            // works with the updated canvas values.
            currentLayoutState.SetContext(this);
        }

        /// <summary>
        /// 获得机器布局缩略图的个数（主机数量）
        /// </summary>
        /// <returns> 机器布局缩略图的个数 </returns>
        public int GetThumbNum()
        {
            return HostNum;
        }

        /// <summary>
        /// Case ids 0 to 8 select their own state class; any other id, including -1, gives
        /// NoneHostState.
        /// </summary>
        private ILayoutState GetStateByType(int hostState)
        {
            switch (hostState)
            {
                case CommonType.HOST_LAYOUT_TYPE_ONE: return new OneHostState();
                case CommonType.HOST_LAYOUT_TYPE_TWO_H: return new TwoHostHorizontalState();
                case CommonType.HOST_LAYOUT_TYPE_TWO_V: return new TwoHostVerticalState();
                case CommonType.HOST_LAYOUT_TYPE_THREE_H: return new ThreeHostHorizontalState();
                case CommonType.HOST_LAYOUT_TYPE_THREE_V: return new ThreeHostVerticalState();
                case CommonType.HOST_LAYOUT_TYPE_THREE_L: return new ThreeHostStateL();
                case CommonType.HOST_LAYOUT_TYPE_THREE_RL: return new ThreeHostStateRL();
                case CommonType.HOST_LAYOUT_TYPE_THREE_7: return new ThreeHostState7();
                case CommonType.HOST_LAYOUT_TYPE_THREE_R7: return new ThreeHostStateR7();
                default: return new NoneHostState();
            }
        }

        /// <summary>
        /// 改变元素的绘制、拖拽状态
        /// </summary>
        /// <param name="newState"></param>
        public void ChangeState(ILayoutState newState)
        {
            currentLayoutState = newState;
            currentLayoutState.SetContext(this);
        }

        /// <summary>
        /// 设置界面布局信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="hostInfos"></param>
        public void SetLayoutInfo(int type, HostInfo[] hostInfos)
        {
            // 根据类型确定状态
            ILayoutState setState = GetStateByType(type);
            // 根据状态类型和主机数量，判断当前有几台主机上线，将缩略图绘制出来
            List<HostInfo> actualHostInfo = hostInfos.Where(a => a.isShow).ToList<HostInfo>();
            // 计算界面上主机上线的个数，主要在缩略图边框线颜色深浅时用
            HostNum = actualHostInfo.Count();
            // 当主机个数和布局id不匹配时，忽略消息
            if (actualHostInfo.Count != setState.GetHostNum()) return;

            // 发送消息到主线程绘制主机缩略图
            ThreadPool.QueueUserWorkItem((a) =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Send(p =>
                {
                    lock (hostItemsLock)
                    {
                        // 绘制缩略图
                        hostItems.Clear();
                        int thumbCount = 0;
                        // 累积次数为当前实际上线主机的列表长度(循环0-2，其中2为最大主机数量减1)
                        foreach (HostInfo actInfo in actualHostInfo)
                        {
                            thumbCount++;
                            HostItem thumb = new HostItem(actInfo);
                            hostItems.Add(thumb);
                        }

                        // 当主机上线等于3台时，停止布局定时器
                        if (thumbCount == MAX_HOST_COUNT) MouseCrossingUI.Views.MainView.Current.StopTimer();
                    }
                    // 切换运行状态
                    ChangeState(setState);
                }, null);
            });
        }

        public HostItem GetHostItemByDirection(int Direction)
        {
            HostItem thumb = null;
            lock (hostItemsLock)
            {
                IEnumerable<HostItem> matches = from p in hostItems
                                                where p.Direction == Direction
                                                select p;
                // Returns null when no thumbnail has the direction; Single throws
                // InvalidOperationException if two share it.
                if (matches.Count() > 0)
                {
                    thumb = matches.Single();
                }
            }
           
            return thumb;
        }

        /// <summary>
        /// 删除缩略图
        /// </summary>
        /// <param name="hostItem"></param>
        public void Delete(HostItem hostItem)
        {
            lock (hostItemsLock)
            {
                hostItems.Remove(hostItem);
            }
            // 根据删除后剩余图片情况调整布局类型
            currentLayoutState.DelHostItem(hostItem.Direction);

            // 删除布局
            LoggerManager.WriteInfo($"RpcRemoveHost START:{DeviceID},{Convert.ToByte(hostItem.ChannelIndex)}");
            // Convert.ToByte throws OverflowException for a ChannelIndex outside 0 to 255; the
            // returned bool is not used.
            CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcRemoveHost, DeviceID, Convert.ToByte(hostItem.ChannelIndex));
        }

        /// <summary>
        /// 改变布局缩略图大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Resize(double width, double height)
        {
            lock (hostItemsLock)
            {
                foreach (HostItem hostItem in hostItems)
                {
                    hostItem.Width = width;
                    hostItem.Height = height;
                }
            }
        }

        /// <summary>
        /// 设置布局位置
        /// </summary>
        /// <param name="hostItem"></param>
        /// <param name="centerPoint"></param>
        public void SetPosition(HostItem hostItem, CanvasPoint centerPoint)
        {
            lock (hostItemsLock)
            {
                // Centers the thumbnail on the point: center (200, 100) with a size of 80 by 60
                // gives Left 160 and Top 70.
                hostItem.Left = centerPoint.XPos - hostItem.Width / 2;
                hostItem.Top = centerPoint.YPos - hostItem.Height / 2;
            }
        }

        // 所有主机信息（界面用）list
        public ObservableCollection<HostItem> HostItemsData
        {
            get
            {
                return hostItems;
            }
            set
            {
                hostItems = value;
            }
        }

        /// <summary>
        /// 拖拽开始
        /// </summary>
        /// <param name="hostItem"></param>
        public void StartDrag(HostItem hostItem)
        {
            lock (hostItemsLock)
            {
                hostItem.isDragging = true;
                LogHostInfoBeforeDrag();
            }
        }

        /// <summary>
        /// 拖拽过程
        /// </summary>
        /// <param name="hostItem"></param>
        /// <param name="leftOffset"></param>
        /// <param name="topOffset"></param>
        public void Dragging(HostItem hostItem, double leftOffset, double topOffset)
        {
            lock (hostItemsLock)
            {
                double currentLeft = hostItem.Left + leftOffset;
                if (currentLeft < CommonType.THUMB_EDGE_OVERLAP)
                {
                    currentLeft = CommonType.THUMB_EDGE_OVERLAP;
                }
                else if (currentLeft > CanvasWidth - CommonType.THUMB_EDGE_OVERLAP - hostItem.Width)
                {
                    currentLeft = CanvasWidth - CommonType.THUMB_EDGE_OVERLAP - hostItem.Width;
                }

                double currentTop = hostItem.Top + topOffset;
                if (currentTop < CommonType.THUMB_EDGE_OVERLAP)
                {
                    currentTop = CommonType.THUMB_EDGE_OVERLAP;
                }
                else if (currentTop > CanvasHeight - CommonType.THUMB_EDGE_OVERLAP - hostItem.Height)
                {
                    currentTop = CanvasHeight - CommonType.THUMB_EDGE_OVERLAP - hostItem.Height;
                }

                hostItem.Left = currentLeft;
                hostItem.Top = currentTop;
            }
            // The state reacts outside the lock, after the clamped position has been written.
            currentLayoutState.DraggingHostThumb(hostItem);
        }

        /// <summary>
        /// 停止拖拽
        /// </summary>
        /// <param name="hostItem"></param>
        public void EndDrag(HostItem hostItem)
        {
            lock (hostItemsLock)
            {
                hostItem.isDragging = false;
                // DragFinish runs before UpdateLayoutInfo so that the comparison sees the
                // directions the state settled on; both run inside the lock, which
                // UpdateLayoutInfo does not take itself.
                currentLayoutState.DragFinish();
                UpdateLayoutInfo();
            }
        }

        /// <summary>
        /// Layout type recorded at drag start by LogHostInfoBeforeDrag and compared in
        /// IsSameLayoutInfo.
        /// </summary>
        private int layoutBeforeDrag;

        private void LogHostInfoBeforeDrag()
        {
            layoutBeforeDrag = currentLayoutState.GetLayoutType();
            hostsInfoBeforeDrag.Clear();
           
            foreach (HostItem thumb in hostItems)
            {
                // For example, channel 2 at direction 3 gives key 23. Keys stay distinct only
                // while Direction is below DECIMAL_VAL.
                hostsInfoBeforeDrag.Add(thumb.ChannelIndex * CommonType.DECIMAL_VAL + thumb.Direction);
            }
        }

        /// <summary>
        /// Reports a change if the layout type differs or any current key is missing from the
        /// snapshot. For example, channel 1 moving from direction 2 to 3 turns key 12 into 13,
        /// which is not in the snapshot, so this returns false.
        /// </summary>
        private bool IsSameLayoutInfo()
        {
            if(layoutBeforeDrag != currentLayoutState.GetLayoutType())
            {
                return false;
            }

            foreach (HostItem thumb in hostItems)
            {
                int key = thumb.ChannelIndex * CommonType.DECIMAL_VAL + thumb.Direction;
                if (!hostsInfoBeforeDrag.Contains(key))
                {
                    return false;
                }
            }
            return true;
        }

        private void UpdateLayoutInfo()
        {
            // An unchanged layout returns here, so a drag that ends where it began sends nothing
            // to the service.
            if(IsSameLayoutInfo())
            {
                return;
            }
            HostInfo[] hostInfos = new HostInfo[hostItems.Count()];

            int count = 0;
            foreach (HostItem thumb in hostItems)
            {
                hostInfos[count++] = thumb.GetHostInfo();
            }

            // Takes the first thumbnail found at each position; an empty position sends 4.
            Pos1Index = Pos2Index = Pos3Index = 4;
            List<HostInfo> infoOne = hostInfos.Where(a => a.position == CommonType.HOST_DIRECTION_ONE).ToList();
            if(infoOne.Count > 0)
            {
                Pos1Index = infoOne[0].index;
            }

            List<HostInfo> infoTwo = hostInfos.Where(a => a.position == CommonType.HOST_DIRECTION_TWO).ToList();
            if(infoTwo.Count > 0)
            {
                Pos2Index = infoTwo[0].index;
            }

            List<HostInfo> infoThree = hostInfos.Where(a => a.position == CommonType.HOST_DIRECTION_THREE).ToList();
            if(infoThree.Count > 0)
            {
                Pos3Index = infoThree[0].index;
            }

            // Hands the update to LayoutTimer; the callback built in the constructor sends the
            // case id and the three indices.
            LayoutTimer.UIInvoke((int)CrossingMsgType.CROSSING_UPDATE_LAYOUT, DeviceID);
        }

        public void DragShowHostHotZone()
        {
            // The pool task only posts work to the canvas dispatcher and returns at once;
            // ShowLocalThumbHotZone runs later on the UI thread.
            Task.Run(() =>
            {
                layoutCanvas.Dispatcher.BeginInvoke((Action)(() => 
                {
                    currentLayoutState.ShowLocalThumbHotZone();
                }));
            });
        }
    }
}
