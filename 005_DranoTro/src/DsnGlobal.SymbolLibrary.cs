using DranoTro.Model;
using System;
using System.Linq;
using System.Text;


namespace DranoTro
{
    public static partial class DsnGlobal
    {
        //解析椭圆
        static uint ParseSRoundRectInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("电气图数据块长度：" + uiDataBlockLength);

            //椭圆
            //椭圆中心X
            StreamPos = StreamPos + SizeOf4;
            int center_x = (int)ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心X：" + center_x);

            //椭圆中心Y
            int center_y = (int)ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心Y：" + center_y);
            //椭圆半径X
            int radius_x = (int)ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径X：" + radius_x);
            //椭圆半径Y
            int radius_y = (int)ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径Y：" + radius_y);
            //线型
            uint uiLineStyleIndex;
            uint uiLineStyle = ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线型：" + uiLineStyle);
            //线宽
            uiLineStyleIndex = ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线宽：" + uiLineStyleIndex);
            //填充样式ID
            uint uiFillStyleID = ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式ID：" + uiFillStyleID);
            //填充样式特性ID
            uint uiFillStyleAttrID = ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式特性ID：" + uiFillStyleAttrID);

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);
            
            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, 4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }

            //SchEllipse椭圆
            SchEllipseGraph SchEllipse = new SchEllipseGraph();
            SchEllipse.PartType = "ellipse";
            SchEllipse.StartPoint = new float[] { center_x, center_y };
            SchEllipse.EndPoint = new float[] { radius_x, radius_y };
            SchEllipse.LineStyle = uiLineStyle.ToString();
            SchEllipse.LineWidth = (int)uiLineStyleIndex;
            SchEllipse.RadiusX = (radius_x - center_x) / 2;
            SchEllipse.RadiusY = (radius_y - center_y) / 2;
            SchEllipse.FillStyle = uiFillStyleID.ToString();
            SchEllipse.HatchStyle = uiFillStyleAttrID.ToString();
            SchEllipse.Rotation = 0;
            SchEllipse.Mirror = false;
            cSchProject.Libs.Last().Datas.Add(SchEllipse);

            return StreamPos;
        }

        //解析SPolygonInst
        static uint ParseSPolygonInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            string strPointList = string.Empty;
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SPOLYGONINST长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            int x, y;
           
            //线型
            uint iLineStyleIndex = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线型：" + iLineStyleIndex);
            //线宽
            int iLineStyleIndex2 = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("线宽：" + iLineStyleIndex2);

            //填充样式ID
            uint iFillStyleID = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式ID：" + iFillStyleID);

            //填充样式特性ID
            uint iFillStyleAttrID = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("填充样式特性ID：" + iFillStyleAttrID);

            //点个数
            uint uiPointCont = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("组合形状的坐标点个数：" + uiPointCont);

            var item = cSchProject.Libs.Last();
            SchSvgGraph SchSvg = new SchSvgGraph();
            x = 0;
            y = 0;
            for (int i = 0; i < uiPointCont; i ++)
            {
                y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("Y：" + y);

                x = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("X：" + x);
                if (i != 0)
                {
                    strPointList += " L";
                }
                strPointList += x.ToString() + "," + y.ToString();
            }

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;

            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }

            SchSvg.PartType = "Svg";
            SchSvg.LineStyle = iLineStyleIndex.ToString();
            SchSvg.LineWidth = (int)iLineStyleIndex2;
            SchSvg.FillStyle = iFillStyleID.ToString();
            SchSvg.HatchStyle = iFillStyleAttrID.ToString();
            SchSvg.Rotation = 0;
            SchSvg.Mirror = false;
            SchSvg.Svg = "M" + strPointList + " Z";
            item.Datas.Add(SchSvg);

            return StreamPos;
        }

        //解析SPolyline
        static uint ParseSPolyline(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
           
            string strPointList = string.Empty;
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SPOLYLINE长度：" + uiDataBlockLength);
            StreamPos += SizeOf4;

            int j, k;
            //线型
            uint iLineStyleIndex = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线型：" + iLineStyleIndex);

            //线宽
            int iLineStyleIndex2 = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线宽：" + iLineStyleIndex2);

            //点个数
            uint uiPointCont = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("组合形状的坐标点个数：" + uiPointCont);

            k = 0;
            j = 0;
            SchSvgGraph SchSvg = new SchSvgGraph();
            cSchProject.Libs.Last().Datas.Add(SchSvg);
          
            for (int i = 0; i < uiPointCont; i++)
            {  
                k = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("Y：" + k);

                j = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("X：" + j);
                if (i != 0)
                {
                    strPointList += " L";
                }
                strPointList += j.ToString() + "," + k.ToString();
            }

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数整体参数化结构
            StreamPos = StreamPos + SizeOf4;

            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }

            SchSvg.PartType = "Svg";
            SchSvg.LineStyle = iLineStyleIndex.ToString();
            SchSvg.LineWidth = (int)iLineStyleIndex2;
            SchSvg.Rotation = 0;
            SchSvg.Mirror = false;
            SchSvg.Svg = "M" + strPointList;

            return StreamPos;
        }

        //解析SText
        static uint ParseSText(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SText长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            int iPos_X = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("坐标X：" + iPos_X);

            int iPos_Y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("坐标Y：" + iPos_Y);

            int radius_x = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径X：" + radius_x);

            int radius_y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆半径Y：" + radius_y);

            int center_x = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心X：" + center_x);

            int center_y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("椭圆中心Y：" + center_y);

            uint uiTextAttr1 = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("文本属性1：" + uiTextAttr1);

            uint uiTextAttr2 = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("文本属性2：" + uiTextAttr2);

            //文本长度
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("文本长度：" + uiDataBlockLength);
            StreamPos = StreamPos + uiDataBlockLength;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }
            return StreamPos;
        }

        //解析组合图形
        static uint ParseSSvgImage(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("SSvgImage长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            int iPos_X = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("坐标X：" + iPos_X);

            int iPos_Y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("坐标Y：" + iPos_Y);

            //子图形个数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("子图形个数：" + uiItemCount);

            for (int i = 0; i < uiItemCount; i++)
            {
                byte ucItemType = UsbData[StreamPos];
                StreamPos++;
                StreamPos++;
                StreamPos++;

                switch (ucItemType)
                {
                    case 0x28:
                        StreamPos = ReadRectInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x29:
                        StreamPos = ReadTextInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2a:
                        StreamPos = ReadArcInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2b:
                        StreamPos = ParseSRoundRectInst(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2c:
                        StreamPos = ParseSPolygonInst(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2d:
                        StreamPos = ParseSPolyline(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2e:
                        StreamPos = ReadModelInfo(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x2f:
                        StreamPos = ParseSText(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x30:
                        StreamPos = ParseSSvgImage(UsbData, StreamPos, cSchProject);
                        break;
                    case 0x57:
                        StreamPos = ParseSSvgInst(UsbData, StreamPos, cSchProject);
                        break;
                    default:
                        uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
                        StreamPos += SizeOf4;
                        StreamPos += uiDataBlockLength;
                        StreamPos += SizeOf4;
                        break;
                }
            }

            //图形名称
            uint uiNameLen = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            string strName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiNameLen);
            StreamPos += uiNameLen;
            Console.WriteLine("图形名称：" + strName);
            StreamPos++;
            return StreamPos;
        }

        //解析SSvgInst
        static uint ParseSSvgInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            string strPointList = string.Empty;
            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;

            uint uiNextDataBlockStartPos = StreamPos + uiDataBlockLength + SizeOf4;
            Console.WriteLine("SSvgInstPE_LEN长度：" + uiDataBlockLength);
            StreamPos += SizeOf4;

            SchPartLibData cSchDev = cSchProject.Libs.Last();
            SchSvgGraph SchSvg = new SchSvgGraph();

            //线型
            uint iLineStyleIndex = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线型：" + iLineStyleIndex);

            //线宽
            uint iLineStyleIndex2 = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;
            Console.WriteLine("线宽：" + iLineStyleIndex2);

            //点个数
            uint uiPointCont = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("组合形状的坐标点个数：" + uiPointCont);

            int k = 0;
            int j = 0;
            for (int i = 0; i < uiPointCont; i++)
            {
                k = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("Y：" + k);

                j = (int)ReadLength(UsbData, StreamPos, SizeOf2);
                StreamPos = StreamPos + SizeOf2;
                Console.WriteLine("X：" + j);
                if (i != 0)
                {
                    strPointList += " L";
                }
                strPointList += j.ToString() + "," + k.ToString();
            }

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //校准数据流循环
            if (StreamPos > uiNextDataBlockStartPos)
            {
                StreamPos = uiNextDataBlockStartPos;
            }

            SchSvg.PartType = "Svg";
            SchSvg.LineStyle = iLineStyleIndex.ToString();
            SchSvg.LineWidth = (int)iLineStyleIndex2;
            SchSvg.StartPoint = new float[] { j, k };
            SchSvg.Svg = "M" + strPointList;
            if (uiPointCont > 0)
            {
                cSchDev.Datas.Add(SchSvg);
            }
            return StreamPos;
        }

        //解析器件图
        static uint ParseSEmbeddedItemStruct(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //图形对象类型
            if ((UsbData[StreamPos] != 0x57 && UsbData[StreamPos] > 0x30) || UsbData[StreamPos] < 0x28)
            {
                return StreamPos;
            }
            byte ucItemType = UsbData[StreamPos];
            StreamPos++;

            //未知
            StreamPos++;

            switch (ucItemType)
            {
                case 0x28:
                    StreamPos = ReadRectInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x29:
                    StreamPos = ReadTextInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2a:
                    StreamPos = ReadArcInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2b:
                    StreamPos = ParseSRoundRectInst(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2c:
                    StreamPos = ParseSPolygonInst(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2d:
                    StreamPos = ParseSPolyline(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2e:
                    StreamPos = ReadModelInfo(UsbData, StreamPos, cSchProject);
                    break;
                case 0x2f:
                    StreamPos = ParseSText(UsbData, StreamPos, cSchProject);
                    break;
                case 0x30:
                    StreamPos = ParseSSvgImage(UsbData, StreamPos, cSchProject);
                    break;
                case 0x57:
                    StreamPos = ParseSSvgInst(UsbData, StreamPos, cSchProject);
                    break;
            }
            return StreamPos;
        }

        //ParseSSchBaseItemDataInst(实例化外部参数)
        static uint ParseSSchBaseItemDataInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //外部参数类型
            if (UsbData[StreamPos] != 0x27)
            {
                return StreamPos;
            }
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("外部参数数据块长度：" + uiDataBlockLength);

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            uint uiParamId = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("外部参数ID：" + uiParamId);

            int iPos_X = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("X：" + (short)iPos_X);

            int iPos_Y = (int)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("Y：" + (short)iPos_Y);

            uint uiOption1 = UsbData[StreamPos++];
            Console.WriteLine("选项1：" + uiOption1);

            uint uiOption2 = UsbData[StreamPos++];
            Console.WriteLine("选项2：" + uiOption2);

            uint uiOption3 = UsbData[StreamPos++];
            Console.WriteLine("属性：" + uiOption3);

            //未知
            StreamPos++;
            StreamPos = StreamPos + SizeOf2;
            return StreamPos;
        }

        //解析引脚
        static uint ParseSPartPin(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            if (((UsbData[StreamPos] != 0x1a) && (UsbData[StreamPos] == 0x00))
             )
            {
                StreamPos += 1;
                return StreamPos;
            }

            StreamPos++;
            //Pin长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("PinLength长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //数据块长度
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;

            StreamPos = StreamPos + uiDataBlockLength;

            //引脚子名长度
            uint uiNameLen = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("引脚子名长度：" + uiNameLen);
            string PinName = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiNameLen);

            StreamPos = StreamPos + uiNameLen;

            StreamPos++;
            Console.WriteLine("引脚子名是：" + PinName);
            
            int iOld_X = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("端点坐标X：" + iOld_X);

            int iOld_Y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("端点坐标Y：" + iOld_Y);

            int iHot_X = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气热点坐标X：" + iHot_X);

            int iHot_Y = (int)ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气热点坐标Y：" + iHot_Y);

            //other
            StreamPos = StreamPos + SizeOf2;

            //所属标记
            uint usNetMark = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("所属标记：" + usNetMark);

            //电气类型
            uint eNetKind = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气类型：" + eNetKind);

            StreamPos = StreamPos + SizeOf4;

            //子部件个数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
           
            var cSchDev = cSchProject.Libs.Last();
            SchLibPinGraph pin = new SchLibPinGraph();
            pin.PartType = "Pin";
            pin.PinName = PinName;
            pin.PinType = GetPinTypeString(eNetKind);
            if ((usNetMark & 0x0001) != 0)
            {
                pin.PinType += "-input-";
            }
            else
            {
                pin.PinType += "-output-";
            }
            if ((usNetMark & 0x0002) != 0)
            {
                pin.PinType += "high";
            }
            if ((usNetMark & 0x0004) != 0)
            {
                pin.PinType += "low";
            }
            pin.StartPoint = new float[2] { iHot_X, iHot_Y };
            pin.EndPoint = new float[2] { iOld_X, iOld_Y };
            pin.Rotation = 0;
            if (iOld_X > iHot_X && iOld_Y == iHot_Y)
            {
                pin.Rotation = 180;
            }
            else if (iOld_X == iHot_X && iOld_Y > iHot_Y)
            {
                pin.Rotation = 90;
            }
            else if (iOld_X == iHot_X && iOld_Y < iHot_Y)
            {
                pin.Rotation = 270;
            }
            pin.Mirror = false;

            cSchDev.Datas.Add(pin);

            //子部件
            for (int index = 0; index < uiItemCount; index++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            return StreamPos;
        }

        //解析并生成器件库
        static uint ParseSchSymLib(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x18)
            {
                return StreamPos;
            }
            StreamPos = StreamPos + SizeOf1;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图主数据块长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //解析电气图包名
            uint uiBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            String strBarCode = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiBarCodelength);

            StreamPos = StreamPos + uiBarCodelength;
            Console.WriteLine("电气图包名：" + strBarCode);
            StreamPos++;

            //取器件库属性
            SchPartLibData cSchDev = null;

            if (cSchDev == null)
            {
                //添加一个新的器件类
                cSchDev = new SchPartLibData();
                cSchDev.PackageName = strBarCode.Replace(".", string.Empty);
                // The symbol's name as read is its id: a placed part names it as its LibReference.
                cSchDev.PartLibId = strBarCode;
                cSchDev.PartIndex = 0;
                cSchDev.Type = "Ellipse";
                cSchProject.Libs.Add(cSchDev);

            }

            //PartSource
            uiBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)uiBarCodelength);
            StreamPos += uiBarCodelength;

            Console.WriteLine("ParSource：" + strPartSource);

            cSchDev.PartSource = strPartSource;

            StreamPos++;

            //添加器件属性
            uint uiAttrCount = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos += SizeOf4;

            //组图数据块数
            ushort usItemCount = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;

            //器件图份数	
            for (uint i = 0; i < usItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            StreamPos += SizeOf4;

            //器件包围盒边宽度		
            ushort usWidth = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度		
            ushort usHeight = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos += SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);	

            //电气引脚个数
            ushort usPinCount = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);
            cSchDev.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };

            StreamPos += SizeOf2;


            for (int pin_idx = 0; pin_idx < usPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            //解析器件参数个数
            uint uiPartCount = ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;

            for (int i = 0; i < uiPartCount; i++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiPartCount > 1)
            {
                cSchDev.ValueVisable = true;
            }
            else
            {
                cSchDev.ValueVisable = false;
            }
            //解析EDA符号
            ushort usEDA_Symbol_Len = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strEDA_Symbol = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)usEDA_Symbol_Len);

            StreamPos += usEDA_Symbol_Len;
            StreamPos++;

            Console.WriteLine("EDA符号：" + strEDA_Symbol);

            //EDA功能描述
            usEDA_Symbol_Len = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strEDA_Function = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)usEDA_Symbol_Len);

            StreamPos += usEDA_Symbol_Len;
            StreamPos++;

            Console.WriteLine("EDA功能描述：" + strEDA_Function);

            //PinNumber前缀
            usEDA_Symbol_Len = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strPinSymbol = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)usEDA_Symbol_Len);

            StreamPos += usEDA_Symbol_Len;
            StreamPos++;

            Console.WriteLine("PinNumber前缀：" + strPinSymbol);

            //Value值
            usEDA_Symbol_Len = (ushort)ReadLength(UsbData, StreamPos, SizeOf2);

            StreamPos += SizeOf2;
            String strEDA_value = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)usEDA_Symbol_Len);

            StreamPos += usEDA_Symbol_Len;
            StreamPos++;

            Console.WriteLine("Value值：" + strEDA_value);

            //特殊选项
            uint ucSpecialOption = UsbData[StreamPos++] & 0x07u;

            //引脚名
            uint uiPinNameOption = ucSpecialOption & 0x00000001u;
            if (uiPinNameOption == 1)
            {
                Console.WriteLine("引脚名要显示，脚名要显示");
            }

            //引脚号
            uint uiSpecialOption = (ucSpecialOption & 0x00000004u) >> 2;
            if (uiSpecialOption == 0)
            {
                Console.WriteLine("引脚号不显示，引脚号设为不显示");
            }

            StreamPos++;
            cSchDev.PartPrefix = strPinSymbol;
            cSchDev.Value = strEDA_value;
            cSchDev.PinNumberVisable = uiSpecialOption == 1;
            cSchDev.PinNameVisable = uiPinNameOption == 1;
            if (strEDA_value.Length == 0)
            {
                cSchDev.Value = "U?";
            }

            return StreamPos;
        }

        //解析实例化主数据
        static uint ParseSSchSymLibInst(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x21)
            {
                return StreamPos;
            }
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图实例化主数据块长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //电气图包名
            uint iBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strBarCode = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)iBarCodelength);

            StreamPos = StreamPos + iBarCodelength;
            Console.WriteLine("电气图实例化包名：" + strBarCode);
            StreamPos++;

            //PartSource
            iBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)iBarCodelength);
            StreamPos = StreamPos + iBarCodelength;
            Console.WriteLine("PartSource：" + strPartSource);
            StreamPos++;

            uint uiAttr = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("属性：" + uiAttr);

            SchPartLibData cSchDev = null;
            if (cSchDev == null)
            {
                //添加一个新的器件类
                cSchDev = new SchPartLibData();
                cSchDev.PackageName = strBarCode.Replace(".", string.Empty);
                cSchDev.PartLibId = strBarCode;
                cSchDev.Type = "SymLibInst";
                cSchDev.PartIndex = 0;
                cSchProject.Libs.Add(cSchDev);
            }
            cSchDev.PartSource = strPartSource;

            //组图数据块数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            for (int i = 0; i < uiItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            StreamPos = StreamPos + SizeOf4;

            //器件包围盒边宽度
            uint usWidth = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度
            uint usHeight = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);

            //电气引脚个数
            uint uiPinCount = ReadLength(UsbData, StreamPos, SizeOf2);
            cSchDev.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };
            StreamPos = StreamPos + SizeOf2;

            //解析PIN资料
            for (int pin_idx = 0; pin_idx < uiPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            // 解析自定义参数个数PartsLen
            uint uiPartCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            for (int i = 0; i < uiPartCount; i++)
            { 
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiPartCount > 1)
            {
                cSchDev.ValueVisable = true;
            }
            else
            {
                cSchDev.ValueVisable = false;
            }
            cSchDev.Value = strBarCode;
            return StreamPos;
        }

        //解析实例化从数据
        static uint ParseSSchSymLibInst_embedded(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x22)
            {
                return StreamPos;
            }
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图实例化从数据块长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //电气图包名
            uint iBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            String strBarCode = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)iBarCodelength);

            StreamPos = StreamPos + iBarCodelength;
            Console.WriteLine("电气图从数据包名：" + strBarCode);
            StreamPos++;

            //PartSource
            iBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)iBarCodelength);
            StreamPos = StreamPos + iBarCodelength;
            Console.WriteLine("PartSource：" + strPartSource);
            StreamPos++;

            uint uiAttr = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("属性：" + uiAttr);

            SchPartLibData SchDev = null;
            if (SchDev == null)
            {
                //添加一个新的器件类
                SchDev = new SchPartLibData();
                SchDev.PackageName = strBarCode.Replace(".", string.Empty);
                SchDev.PartLibId = strBarCode;
                SchDev.PartIndex = 0;
                SchDev.Type = "SymLibInstEmbedded";
                SchDev.PinNumberVisable = true;
                cSchProject.Libs.Add(SchDev);
            }
            SchDev.PartSource = strPartSource;

            //组图数据块数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            for (int i = 0; i < uiItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            StreamPos = StreamPos + SizeOf4;

            //器件包围盒边宽度
            uint usWidth = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度
            uint usHeight = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);

            //电气引脚个数
            uint uiPinCount = ReadLength(UsbData, StreamPos, SizeOf2);
            SchDev.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };
            StreamPos = StreamPos + SizeOf2;

            //解析PIN资料
            for (int pin_idx = 0; pin_idx < uiPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            // 解析自定义参数个数PartsLen
            uint uiPartsPos = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            for (int i = 0; i < uiPartsPos; i++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiPartsPos > 1)
            {
                SchDev.ValueVisable = true;
            }
            else
            {
                SchDev.ValueVisable = false;
            }
            SchDev.Value = strBarCode;
            return StreamPos;
        }

        //解析实例化图参数
        static uint ParseSSchSymLibPart(byte[] UsbData, uint StreamPos, SchProject cSchProject)
        {
            //库对象类型
            if (UsbData[StreamPos] != 0x23)
            {
                return StreamPos;
            }
            StreamPos++;

            //数据块长度
            uint uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("电气图实例化图参数长度：" + uiDataBlockLength);
            StreamPos = StreamPos + SizeOf4;

            //颜色信息
            StreamPos = FindStartEndByte(UsbData, StreamPos, uiDataBlockLength);

            //参数化
            StreamPos = StreamPos + SizeOf4;
            uiDataBlockLength = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            StreamPos = StreamPos + uiDataBlockLength;

            //电气图包名
            uint iBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strBarCode = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)iBarCodelength);

            StreamPos = StreamPos + iBarCodelength;
            Console.WriteLine("电气图参数包名：" + strBarCode);
            StreamPos++;

            //PartSource
            iBarCodelength = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            string strPartSource = Encoding.Default.GetString(UsbData, (int)StreamPos, (int)iBarCodelength);
            StreamPos = StreamPos + iBarCodelength;
            Console.WriteLine("PartSource：" + strPartSource);
            StreamPos++;

            uint uiAttr = ReadLength(UsbData, StreamPos, SizeOf4);
            StreamPos = StreamPos + SizeOf4;
            Console.WriteLine("属性：" + uiAttr);

            SchPartLibData cSchDev = null;
            if (cSchDev == null)
            {
                //添加一个新的器件类
                cSchDev = new SchPartLibData();
                cSchDev.PackageName = strBarCode.Replace(".", string.Empty);
                cSchDev.PartLibId = strBarCode;
                cSchDev.PartIndex = 0;
                cSchDev.Type = "SymLibPart";
                cSchDev.PinNumberVisable = true;
                cSchProject.Libs.Add(cSchDev);
            }
            cSchDev.PartSource = strPartSource;

            //组图数据块数
            uint uiItemCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            for (int i = 0; i < uiItemCount; i++)
            {
                StreamPos = ParseSEmbeddedItemStruct(UsbData, StreamPos, cSchProject);
            }
            StreamPos = StreamPos + SizeOf4;

            //器件包围盒边宽度
            uint usWidth = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usWidth：" + usWidth);

            //器件包围盒边长度
            uint usHeight = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;
            Console.WriteLine("usHeight：" + usHeight);

            //电气引脚个数
            uint uiPinCount = ReadLength(UsbData, StreamPos, SizeOf2);
            cSchDev.BoundingBox = new float[4] { 0, 0, usWidth, usHeight };
            StreamPos = StreamPos + SizeOf2;

            //解析PIN资料
            for (int pin_idx = 0; pin_idx < uiPinCount; pin_idx++)
            {
                StreamPos = ParseSPartPin(UsbData, StreamPos, cSchProject);
            }

            // 解析自定义参数个数PartsLen
            uint uiPartCount = ReadLength(UsbData, StreamPos, SizeOf2);
            StreamPos = StreamPos + SizeOf2;

            for (int i = 0; i < uiPartCount; i++)
            {
                StreamPos = ParseSSchBaseItemDataInst(UsbData, StreamPos, cSchProject);
            }
            if (uiPartCount > 1)
            {
                cSchDev.ValueVisable = true;
            }
            else
            {
                cSchDev.ValueVisable = false;
            }
            cSchDev.Value = strBarCode;
            return StreamPos;
        }
    }
}
