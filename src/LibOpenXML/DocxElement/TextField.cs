/*
 * Builds the XML for a floating text box that holds one paragraph. The nodes are created in the
 * caller's XmlDocument and returned without being attached to it. The public entry point returns a
 * VML pict element. The other builders produce a markup-compatibility Choice that carries a
 * DrawingML anchor, and a Fallback that carries a VML shapetype and shape. The builders draw on
 * the shared Id, Name and TextContent state, so set that state first. Building the pict writes
 * Name into the paragraph text when that text is blank, and the change stays on the object.
 */
using System;
using System.Xml;
using cz.belletix.OpenXML.LibXLSX;

namespace cz.belletix.LibOpenXML.DocxElement
{
    /// <summary>
    /// Binary serialization stores the four private fields, so the Paragraph held in _TextContent
    /// must itself be serializable for serializing a TextField to succeed.
    /// </summary>
    [Serializable()]
    public class TextField : WordElementBase
    {
        #region Konstanty

        /// <summary>
        /// These are local names only; each CreateElement or CreateAttribute call below supplies
        /// the namespace URI. Some strings appear under two names, such as "anchor", "path" and
        /// "wrap" as both node and attribute, and only the calling site decides which role they
        /// play.
        /// </summary>
        public const string AdjustValueListNode = "avList";
        public const string AlignNode = "align";
        public const string AllowOverlapAttribute = "allowOverlap";
        public const string AlternateContentNode = "AlternateContent";
        public const string AnchorAttribute = "anchor";
        public const string AnchorControlAttribute = "anchorCtr";
        public const string AnchorNode = "anchor";
        public const string AnchoryAttribute = "anchory";
        public const string BAttribute = "b";
        public const string BehindDocAttribute = "behindDoc";
        public const string BlackWhiteModeAttribute = "bwMode";
        public const string BottomInsideAttribute = "bIns";
        public const string CameraNode = "camera";
        public const string ChoiceNode = "Choice";
        public const string ConnectTypeAttribute = "connecttype";
        public const string CoordinateSizeAttribute = "coordsize";
        public const string CXAttribute = "cx";
        public const string CYAttribute = "cy";
        public const string DirectionAttribute = "dir";
        public const string DistanceBAttribute = "distB";
        public const string DistanceLAttribute = "distL";
        public const string DistanceRAttribute = "distR";
        public const string DistanceTAttribute = "distT";
        public const string DocumentPropertyNode = "docPr";
        public const string DrawingNode = "drawing";
        public const string EffectExtentNode = "effectExtent";
        public const string ExtentNode = "extent";
        public const string ExtentsNode = "ext";
        public const string FallbackNode = "Fallback";
        /// <summary>
        /// Used as an attribute name for the VML fill colour in both the pict shape and the
        /// fallback shape.
        /// </summary>
        public const string FillColorArrtibute = "fillcolor";
        public const string GradientShapeOkAttribute = "gradientshapeok";
        public const string GraphicDataNode = "graphicData";
        public const string GraphicFrameLocksNode = "graphicFrameLocks";
        public const string GraphicFramePropertyNode = "cNvGraphicFramePr";
        public const string GraphicNode = "graphic";
        public const string HeadEndNode = "headEnd";
        public const string IdAttribute = "id";
        public const string InsetAttribute = "inset";
        public const string JoinStyleAttribute = "joinstyle";
        public const string LAttribute = "l";
        public const string LayoutInCellAttribute = "layoutInCell";
        public const string LeftInsideAttribute = "lIns";
        public const string LightRigNode = "lightRig";
        public const string LimitAttribute = "lim";
        public const string LockedAttribute = "locked";
        public const string LuminanceModulationNode = "lumMod";
        public const string MiterNode = "miter";
        public const string NameAttribute = "name";
        public const string NoAutoFitNode = "noAutofit";
        public const string NoChangeArrowheadsAttribute = "noChangeArrowheads";
        public const string NoFillNode = "noFill";
        public const string NonvisualSpacePropertyNode = "cNvSpPr";
        public const string OffsetNode = "off";
        public const string OutlineNode = "ln";
        public const string PathAttribute = "path";
        public const string PathNode = "path";
        public const string PercentHeightNode = "pctHeight";
        public const string PercentWidthNode = "pctWidth";
        public const string PictNode = "pict";
        public const string PositionHNode = "positionH";
        public const string PositionVNode = "positionV";
        public const string PresetGeometryNode = "prstGeom";
        public const string PresetAttribute = "prst";
        public const string RAttribute = "r";
        public const string RelativeFromAttribute = "relativeFrom";
        public const string RelativeHeightAttribute = "relativeHeight";
        public const string RequiresAttribute = "Requires";
        public const string RigAttribute = "rig";
        public const string RightInsideAttribute = "rIns";
        public const string RotationAttribute = "rot";
        public const string Scene3DTypeNode = "scene3d";
        public const string SchemeColorNode = "schemeClr";
        public const string Shape3DTypeNode = "sp3d";
        public const string ShapeNode = "shape";
        public const string ShapeTypeNode = "shapetype";
        public const string SimplePositionNode = "simplePos";
        public const string SizeRelativeHNode = "sizeRelH";
        public const string ShapeLocksNode = "spLocks";
        public const string ShapePropertiesNode = "spPr";
        public const string SizeRelativeVNode = "sizeRelV";
        public const string SolidFillNode = "solidFill";
        public const string SpidAttribute = "spid";
        public const string SptAttribute = "spt";
        public const string StrokedAttribute = "stroked";
        public const string StrokeNode  = "stroke";
        public const string StrokeWeightAttribute = "strokeweight";
        public const string StyleAttribute = "style";
        public const string TailEndNode = "tailEnd";
        public const string TAttribute = "t";
        public const string TextBodyPropertiesNode = "bodyPr";
        public const string TextBoxAttribute = "txBox";
        public const string TextboxContentNode = "txbxContent";
        public const string TextBoxInfoNode = "txbx";
        public const string TextboxNode = "textbox";
        public const string TopInsideAttribute = "tIns";
        public const string TransformNode = "xfrm";
        public const string TypeAttribute = "type";
        public const string ValueAttribute = "val";
        public const string VerticalAttribute = "vert";
        public const string WordShapeProcessNode = "wsp";
        public const string WrapAttribute = "wrap";
        public const string WrapNode = "wrap";
        public const string WrapSquareNode = "wrapSquare";
        public const string WrapTextAttribute = "wrapText";
        public const string XAttribute = "x";
        public const string YAttribute = "y";

        #endregion

        #region Privátní proměnné

        private int _DocumentItemId;
        /// <summary>
        /// Written as text into the docPr id, the shapetype id and the fallback shape's type, so
        /// one value ties those three together.
        /// </summary>
        private int _Id;
        /// <summary>
        /// Used as the docPr name, as the fallback shape's id, and as the substitute text that
        /// CreatePict puts into a blank paragraph.
        /// </summary>
        private string _Name;
        /// <summary>
        /// Set once by the constructor, because the setter is private; callers change the text box
        /// content through the Paragraph instance the getter returns.
        /// </summary>
        private Paragraph _TextContent;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Defaults give Id 0 and an empty Name, so a freshly built object writes id "0" and name
        /// "" into the nodes that use them.
        /// </summary>
        public TextField()
        {
            this.DocumentItemId = int.MinValue;
            this.Id = 0;
            this.Name = string.Empty;
            // A new Paragraph is created here so that TextContent is never null for the builders
            // that call CreateWordParagraphNode on it.
            this.TextContent = new Paragraph();
        }

        #endregion

        #region Properties

        public int DocumentItemId
        {
            get { return this._DocumentItemId; }
            set { this._DocumentItemId = value; }
        }



        public int Id
        {
            get { return this._Id; }
            set { this._Id = value; }
        }
        public string Name
        {
            get { return this._Name; }
            set { this._Name = value; }
        }
       
        /// <summary>
        /// The private setter means the object keeps the same Paragraph for its whole lifetime;
        /// replacing the content is done by editing that paragraph.
        /// </summary>
        public Paragraph TextContent
        {
            get { return this._TextContent; }
            private set { this._TextContent = value; }
        }

        #endregion

        #region Public metody

        /// <summary>
        /// Delegates straight to CreatePict, so the result is a w:pict element. Calling it can
        /// rewrite TextContent.Text, as described in CreatePict.
        /// </summary>
        public XmlNode CreateWordTextFieldNode(XmlDocument XMLDocumentObject)
        {
            return CreatePict(XMLDocumentObject);
        }
        #endregion

        #region Privátní metody

        /// <summary>
        /// Builds an mc:Choice that wraps w:drawing and wp:anchor. The anchor holds position, size,
        /// wrap, docPr and the wps shape from CreateGraphicNode. Its sizes and stacking value
        /// mirror those in CreateGraphicNode and CreateShapeNode, so keep them in step.
        /// </summary>
        private XmlNode CreateChoiceNode(XmlDocument oXMLDocument)
        {
            // Requires names the wps prefix; a consumer that supports it takes this branch, and
            // otherwise takes the matching Fallback.
            XmlNode rtrNode = oXMLDocument.CreateElement(ChoiceNode, @"http://schemas.openxmlformats.org/markup-compatibility/2006");
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(RequiresAttribute));
            rtrNode.Attributes[RequiresAttribute].Value = @"wps";

            XmlNode drawingNode = oXMLDocument.CreateElement(DrawingNode, @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // Elements are created without a prefix, so when the XML is written each one whose
            // namespace differs from its parent's carries its own default xmlns declaration.
            XmlNode anchorNode = oXMLDocument.CreateElement(AnchorNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode simplePosNode = oXMLDocument.CreateElement(SimplePositionNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode positionHNode = oXMLDocument.CreateElement(PositionHNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // Declared null here and created further down; both are align elements, one for the
            // horizontal position and one for the vertical.
            XmlNode alignNode = null;
            XmlNode yalignNode = null;
            XmlNode positionVNode = oXMLDocument.CreateElement(PositionVNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            
            XmlNode extentNode = oXMLDocument.CreateElement(ExtentNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode efectExtentNode = oXMLDocument.CreateElement(EffectExtentNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode wrapSquareNode = oXMLDocument.CreateElement(WrapSquareNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode docPrNode = oXMLDocument.CreateElement(DocumentPropertyNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode cNVGraphicFramePrNode = oXMLDocument.CreateElement(GraphicFramePropertyNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // sizeRelH and sizeRelV live in a separate wordprocessingDrawing namespace, distinct
            // from the core wp namespace used for the other anchor children.
            XmlNode sizeRelHNode = oXMLDocument.CreateElement(SizeRelativeHNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            XmlNode sizeRelVNode = oXMLDocument.CreateElement(SizeRelativeVNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");


            alignNode = oXMLDocument.CreateElement(AlignNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            yalignNode = oXMLDocument.CreateElement(AlignNode, @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            XmlNode graphicFrameLocksNode = oXMLDocument.CreateElement(GraphicFrameLocksNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");

            XmlNode pctHeightNode = oXMLDocument.CreateElement(PercentHeightNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            XmlNode pctWidthNode = oXMLDocument.CreateElement(PercentWidthNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");


            // All four wrap distances are zero, so surrounding text runs right up to the frame.
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(DistanceBAttribute));
            anchorNode.Attributes[DistanceBAttribute].Value = @"0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(DistanceLAttribute));
            anchorNode.Attributes[DistanceLAttribute].Value = @"0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(DistanceRAttribute));
            anchorNode.Attributes[DistanceRAttribute].Value = @"0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(DistanceTAttribute));
            anchorNode.Attributes[DistanceTAttribute].Value = @"0";
            // The attribute name comes from SimplePositionNode ("simplePos"). With its value at 0,
            // placement comes from positionH and positionV, and the simplePos child at x=0,y=0 is
            // not used for placement.
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(SimplePositionNode));
            anchorNode.Attributes[SimplePositionNode].Value = @"0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(RelativeHeightAttribute));
            // This value matches the z-index in CreateShapeNode's style string; if the stacking
            // order changes, change both.
            anchorNode.Attributes[RelativeHeightAttribute].Value = @"251660288";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(BehindDocAttribute));
            anchorNode.Attributes[BehindDocAttribute].Value = @"0";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(LockedAttribute));
            anchorNode.Attributes[LockedAttribute].Value = @"0";
            // layoutInCell=1 and allowOverlap=1 let the frame be laid out inside a table cell and
            // overlap other floating objects.
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(LayoutInCellAttribute));
            anchorNode.Attributes[LayoutInCellAttribute].Value = @"1";
            anchorNode.Attributes.Append(oXMLDocument.CreateAttribute(AllowOverlapAttribute));
            anchorNode.Attributes[AllowOverlapAttribute].Value = @"1";
            simplePosNode.Attributes.Append(oXMLDocument.CreateAttribute("x"));
            simplePosNode.Attributes["x"].Value = @"0";
            simplePosNode.Attributes.Append(oXMLDocument.CreateAttribute("y"));
            simplePosNode.Attributes["y"].Value = @"0";
            // Horizontal placement is relative to the column and vertical placement to the line,
            // with the align values set below as left and top.
            positionHNode.Attributes.Append(oXMLDocument.CreateAttribute(RelativeFromAttribute));
            positionHNode.Attributes[RelativeFromAttribute].Value = @"column";
            positionVNode.Attributes.Append(oXMLDocument.CreateAttribute(RelativeFromAttribute));
            positionVNode.Attributes[RelativeFromAttribute].Value = @"line";

            alignNode.InnerText = @"left";
            yalignNode.InnerText = @"top";
            // The extent cx=1155600 and cy=180000 is the same pair that CreateGraphicNode writes
            // into a:xfrm/a:ext; a size change has to be made in both places.
            extentNode.Attributes.Append(oXMLDocument.CreateAttribute(CXAttribute));
            extentNode.Attributes[CXAttribute].Value = @"1155600";
            extentNode.Attributes.Append(oXMLDocument.CreateAttribute(CYAttribute));
            extentNode.Attributes[CYAttribute].Value = @"180000";
            // The effect extent adds fixed margins around the frame on each side: 48895 at the
            // bottom, 57150 at the left and top, and 44450 at the right.
            efectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(BAttribute));
            efectExtentNode.Attributes[BAttribute].Value = @"48895";
            efectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(LAttribute));
            efectExtentNode.Attributes[LAttribute].Value = @"57150";
            efectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(RAttribute));
            efectExtentNode.Attributes[RAttribute].Value = @"44450";
            efectExtentNode.Attributes.Append(oXMLDocument.CreateAttribute(TAttribute));
            efectExtentNode.Attributes[TAttribute].Value = @"57150";
            wrapSquareNode.Attributes.Append(oXMLDocument.CreateAttribute(WrapTextAttribute));
            wrapSquareNode.Attributes[WrapTextAttribute].Value = @"bothSides";
            // The id is the decimal text of Id; for example, Id = 5 gives id="5", the same text
            // that CreateShapeTypeNode uses as its id.
            docPrNode.Attributes.Append(oXMLDocument.CreateAttribute(IdAttribute));
            docPrNode.Attributes[IdAttribute].Value = this.Id.ToString();
            docPrNode.Attributes.Append(oXMLDocument.CreateAttribute(NameAttribute));
            // An empty Name produces name="" because the value is copied as is.
            docPrNode.Attributes[NameAttribute].Value = this.Name;
            // Both relative sizes are taken from the margin, with percentage 0 in pctWidth and
            // pctHeight.
            sizeRelHNode.Attributes.Append(oXMLDocument.CreateAttribute(RelativeFromAttribute));
            sizeRelHNode.Attributes[RelativeFromAttribute].Value = "margin";
            sizeRelVNode.Attributes.Append(oXMLDocument.CreateAttribute(RelativeFromAttribute));
            sizeRelVNode.Attributes[RelativeFromAttribute].Value = "margin";
            pctWidthNode.InnerText = @"0";
            pctHeightNode.InnerText = @"0";

            // The order of AppendChild calls fixes the order of elements in the output. The anchor
            // children follow simplePos, positionH, positionV, extent, effectExtent, wrapSquare,
            // docPr, cNvGraphicFramePr and graphic, and the sizeRel extensions come last.
            positionHNode.AppendChild(alignNode);
            positionVNode.AppendChild(yalignNode);
            cNVGraphicFramePrNode.AppendChild(graphicFrameLocksNode);
            sizeRelHNode.AppendChild(pctWidthNode);
            sizeRelVNode.AppendChild(pctHeightNode);
            anchorNode.AppendChild(simplePosNode);
            anchorNode.AppendChild(positionHNode);
            anchorNode.AppendChild(positionVNode);
            anchorNode.AppendChild(extentNode);
            anchorNode.AppendChild(efectExtentNode);
            anchorNode.AppendChild(wrapSquareNode);
            anchorNode.AppendChild(docPrNode);
            anchorNode.AppendChild(cNVGraphicFramePrNode);
            // A fresh graphic subtree is built on each call, so it also picks up the current
            // TextContent at this moment.
            anchorNode.AppendChild(CreateGraphicNode(oXMLDocument));
            anchorNode.AppendChild(sizeRelHNode);
            anchorNode.AppendChild(sizeRelVNode);
            drawingNode.AppendChild(anchorNode);
            rtrNode.AppendChild(drawingNode);
            return rtrNode;
        }

        /// <summary>
        /// Builds an mc:Fallback holding a w:pict with a VML shapetype followed by a shape.
        /// </summary>
        private XmlNode CreateFallbackNode(XmlDocument oXMLDocument)
        {
            XmlNode rtrNode = oXMLDocument.CreateElement(FallbackNode, @"http://schemas.openxmlformats.org/markup-compatibility/2006");
            XmlNode pictNode = oXMLDocument.CreateElement(PictNode, @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The shapetype is appended before the shape, so it comes first in the output; the
            // shape's type attribute carries the same Id text as the shapetype's id.
            pictNode.AppendChild(CreateShapeTypeNode(oXMLDocument));
            pictNode.AppendChild(CreateShapeNode(oXMLDocument));
            rtrNode.AppendChild(pictNode);
            return rtrNode;
        }

        /// <summary>
        /// Builds a:graphic/a:graphicData/wps:wsp. The wsp holds the non-visual properties, the
        /// shape properties (transform, rectangle geometry, scheme-colour fill, unfilled outline
        /// and 3D scene), the text box with the paragraph, and the body properties.
        /// </summary>
        private XmlNode CreateGraphicNode(XmlDocument oXMLDocument)
        {
            XmlNode rtrNode = oXMLDocument.CreateElement(GraphicNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode graphicDataNode = oXMLDocument.CreateElement(GraphicDataNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            // The wsp and its direct property children use the wordprocessingShape namespace,
            // while the geometry and fill details inside them use the DrawingML main namespace.
            XmlNode wordShapeProcessNode = oXMLDocument.CreateElement(WordShapeProcessNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingShape");

            // cNvSpPr with txBox=1 marks the shape as a text box; its spLocks child sets
            // noChangeArrowheads=1.
            XmlNode nonVisualSpacePropertyNode = oXMLDocument.CreateElement(NonvisualSpacePropertyNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingShape");            
            XmlNode spLocksNode = oXMLDocument.CreateElement(ShapeLocksNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode shapePropertiesNode = oXMLDocument.CreateElement(ShapePropertiesNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingShape");

            // The transform places the shape at offset 0,0 inside the graphic frame, with the same
            // extent as the anchor.
            XmlNode xfrmTypeNode = oXMLDocument.CreateElement(TransformNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode offNode = oXMLDocument.CreateElement(OffsetNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode extNode = oXMLDocument.CreateElement(ExtentsNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode prstGeomNode = oXMLDocument.CreateElement(PresetGeometryNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode avListNode = oXMLDocument.CreateElement(AdjustValueListNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode solidFillNode = oXMLDocument.CreateElement(SolidFillNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode schemeClrNode = oXMLDocument.CreateElement(SchemeColorNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode lumModNode = oXMLDocument.CreateElement(LuminanceModulationNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode oultineNode = oXMLDocument.CreateElement(OutlineNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode noFillNode = oXMLDocument.CreateElement(NoFillNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode miterNode = oXMLDocument.CreateElement(MiterNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode headEndNode = oXMLDocument.CreateElement(HeadEndNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode tailEndNode = oXMLDocument.CreateElement(TailEndNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode sceneTypeNode = oXMLDocument.CreateElement(Scene3DTypeNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode cameraNode = oXMLDocument.CreateElement(CameraNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode lightRigNode = oXMLDocument.CreateElement(LightRigNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode sp3dNode = oXMLDocument.CreateElement(Shape3DTypeNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");
            XmlNode txBoxNode = oXMLDocument.CreateElement(TextBoxInfoNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            XmlNode txbxContentNode = oXMLDocument.CreateElement(TextboxContentNode, @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            XmlNode bodyPrNode = oXMLDocument.CreateElement(TextBodyPropertiesNode, @"http://schemas.microsoft.com/office/word/2010/wordprocessingShape");
            XmlNode noAutofitNode = oXMLDocument.CreateElement(NoAutoFitNode, @"http://schemas.openxmlformats.org/drawingml/2006/main");


            nonVisualSpacePropertyNode.Attributes.Append(oXMLDocument.CreateAttribute(TextBoxAttribute));
            nonVisualSpacePropertyNode.Attributes[TextBoxAttribute].Value = @"1";
            spLocksNode.Attributes.Append(oXMLDocument.CreateAttribute(NoChangeArrowheadsAttribute));
            spLocksNode.Attributes[NoChangeArrowheadsAttribute].Value = @"1";
            shapePropertiesNode.Attributes.Append(oXMLDocument.CreateAttribute(BlackWhiteModeAttribute));
            shapePropertiesNode.Attributes[BlackWhiteModeAttribute].Value = @"auto";
            offNode.Attributes.Append(oXMLDocument.CreateAttribute(XAttribute));
            offNode.Attributes[XAttribute].Value = @"0";
            offNode.Attributes.Append(oXMLDocument.CreateAttribute(YAttribute));
            offNode.Attributes[YAttribute].Value = @"0";
            extNode.Attributes.Append(oXMLDocument.CreateAttribute(CXAttribute));
            // The cx and cy values must equal the ones on the wp:extent in CreateChoiceNode for
            // the frame and the shape to agree.
            extNode.Attributes[CXAttribute].Value = @"1155600";
            extNode.Attributes.Append(oXMLDocument.CreateAttribute(CYAttribute));
            extNode.Attributes[CYAttribute].Value = @"180000";
            prstGeomNode.Attributes.Append(oXMLDocument.CreateAttribute(PresetAttribute));
            prstGeomNode.Attributes[PresetAttribute].Value = @"rect";
            // The solid fill uses the bg1 scheme colour, with a lumMod child whose val is 85000.
            schemeClrNode.Attributes.Append( oXMLDocument.CreateAttribute(ValueAttribute));
            schemeClrNode.Attributes[ValueAttribute].Value = @"bg1";
            lumModNode.Attributes.Append(oXMLDocument.CreateAttribute(ValueAttribute));
            lumModNode.Attributes[ValueAttribute].Value = @"85000";
            // The outline has width 0 and a noFill child, so no border is drawn; the miter,
            // headEnd and tailEnd children are still emitted.
            oultineNode.Attributes.Append(oXMLDocument.CreateAttribute("w"));
            oultineNode.Attributes["w"].Value = @"0";
            miterNode.Attributes.Append(oXMLDocument.CreateAttribute(LimitAttribute));
            miterNode.Attributes[LimitAttribute].Value = @"800000";
            // The scene3d element holds an orthographicFront camera and a threePt light rig from
            // direction t; sp3d is appended empty.
            cameraNode.Attributes.Append(oXMLDocument.CreateAttribute(PresetAttribute));
            cameraNode.Attributes[PresetAttribute].Value = @"orthographicFront";
            lightRigNode.Attributes.Append(oXMLDocument.CreateAttribute(RigAttribute));
            lightRigNode.Attributes[RigAttribute].Value = @"threePt";
            lightRigNode.Attributes.Append(oXMLDocument.CreateAttribute(DirectionAttribute));
            lightRigNode.Attributes[DirectionAttribute].Value = @"t";
            // The body properties set no rotation, horizontal text, no wrapping, zero insets on
            // all four sides and top anchoring without centring; the noAutofit child stops the box
            // from resizing to fit its text.
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(RotationAttribute));
            bodyPrNode.Attributes[RotationAttribute].Value = @"0";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(VerticalAttribute));
            bodyPrNode.Attributes[VerticalAttribute].Value = @"horz";
            // The literal "wrap" equals WrapAttribute and WrapNode, and the literal "anchor"
            // further down equals AnchorAttribute; changing only the constants will not change
            // these two attributes.
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute("wrap"));
            bodyPrNode.Attributes["wrap"].Value = @"none";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(LeftInsideAttribute));
            bodyPrNode.Attributes[LeftInsideAttribute].Value = @"0";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(TopInsideAttribute));
            bodyPrNode.Attributes[TopInsideAttribute].Value = @"0";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(RightInsideAttribute));
            bodyPrNode.Attributes[RightInsideAttribute].Value = @"0";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(BottomInsideAttribute));
            bodyPrNode.Attributes[BottomInsideAttribute].Value = @"0";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute("anchor"));
            bodyPrNode.Attributes["anchor"].Value = @"t";
            bodyPrNode.Attributes.Append(oXMLDocument.CreateAttribute(AnchorControlAttribute));
            bodyPrNode.Attributes[AnchorControlAttribute].Value = @"0";



            // Children are attached only after every attribute is set, and the append order below
            // gives the output order. In spPr that order is xfrm, prstGeom, solidFill, ln,
            // scene3d, sp3d, and in wsp it is cNvSpPr, spPr, txbx, bodyPr.
            schemeClrNode.AppendChild(lumModNode);
            nonVisualSpacePropertyNode.AppendChild(spLocksNode);
            xfrmTypeNode.AppendChild(offNode);
            xfrmTypeNode.AppendChild(extNode);
            prstGeomNode.AppendChild(avListNode);
            solidFillNode.AppendChild(schemeClrNode);
            sceneTypeNode.AppendChild(cameraNode);
            sceneTypeNode.AppendChild(lightRigNode);
            // The paragraph is rendered from TextContent as it currently stands; unlike
            // CreatePict, no Name substitution happens here, so blank text stays blank.
            txbxContentNode.AppendChild(TextContent.CreateWordParagraphNode(oXMLDocument));
            oultineNode.AppendChild(noFillNode);
            oultineNode.AppendChild(miterNode);
            oultineNode.AppendChild(headEndNode);
            oultineNode.AppendChild(tailEndNode);
            shapePropertiesNode.AppendChild(xfrmTypeNode);
            shapePropertiesNode.AppendChild(prstGeomNode);
            shapePropertiesNode.AppendChild(solidFillNode);
            shapePropertiesNode.AppendChild(oultineNode);
            shapePropertiesNode.AppendChild(sceneTypeNode);
            shapePropertiesNode.AppendChild(sp3dNode);
            txBoxNode.AppendChild(txbxContentNode);
            bodyPrNode.AppendChild(noAutofitNode);
            wordShapeProcessNode.AppendChild(nonVisualSpacePropertyNode);
            wordShapeProcessNode.AppendChild(shapePropertiesNode);
            wordShapeProcessNode.AppendChild(txBoxNode);
            wordShapeProcessNode.AppendChild(bodyPrNode);
            graphicDataNode.AppendChild(wordShapeProcessNode);
            rtrNode.AppendChild(graphicDataNode);

            return rtrNode;
        }

        /// <summary>
        /// Builds the w:pict returned by the public method. It holds one VML shape, which carries
        /// fixed style, geometry and fill attributes plus stroke, formulas, path, textbox and
        /// anchorlock children. The textbox holds the rendered paragraph.
        /// </summary>
        private XmlNode CreatePict(XmlDocument oXMLDocument)
        {
            // Attributes in this method go through AppendNewAttribute; where a fourth argument is
            // given, it is the namespace URI of the attribute.
            XmlNode rtrNode = oXMLDocument.CreateElement(PictNode, @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            XmlNode shapeNode = oXMLDocument.CreateElement(ShapeNode, "urn:schemas-microsoft-com:vml");
            // The id is a fixed literal rather than being taken from Id or Name. The
            // mso-next-textbox value on the textbox below refers to it by the same text, so change
            // both together.
            shapeNode.AppendNewAttribute(oXMLDocument,
                "id", @"Textové pole 2");
            // Fixed size and positioning: the box is placed relative to the character and line,
            // the wrap distance is 9pt on the left and right, and the text is anchored at the top.
            // Some keys appear twice in the string and are kept as written.
            shapeNode.AppendNewAttribute(oXMLDocument,
                "style",
                "width:93pt;height:18pt;visibility:visible;mso-wrap-style:none;mso-width-percent:0;mso-left-percent:-10001;" +
                "mso-top-percent:-10001;mso-wrap-distance-left:9pt;mso-wrap-distance-top:0;mso-wrap-distance-right:9pt;" +
                "mso-wrap-distance-bottom:0;mso-position-horizontal:absolute;mso-position-horizontal-relative:char;" +
                "mso-position-vertical:absolute;mso-position-vertical-relative:line;mso-width-percent:0;mso-left-percent:-10001;" +
                "mso-top-percent:-10001;mso-width-relative:margin;mso-height-relative:margin;v-text-anchor:top");
            shapeNode.AppendNewAttribute(oXMLDocument, "alt", @"");
            // The coordsize 1181100,424461 sets the coordinate space that the path, textboxrect
            // and connectlocs below are written in; resizing the geometry means updating all four
            // together.
            shapeNode.AppendNewAttribute(oXMLDocument, CoordinateSizeAttribute, "1181100,424461");
            // The spid literal is the same one that CreateShapeNode writes, and both are in the
            // office namespace.
            shapeNode.AppendNewAttribute(oXMLDocument, SpidAttribute, "_x0000_s1026", "urn:schemas-microsoft-com:office:office");
            shapeNode.AppendNewAttribute(oXMLDocument, FillColorArrtibute, @"#d8d8d8");
            // spt is written in the office namespace with the value 100.
            shapeNode.AppendNewAttribute(oXMLDocument, SptAttribute, @"100", @"urn:schemas-microsoft-com:office:office");

            // The path stays inside the coordsize bounds: x from 0 to 1181100, and y reaching
            // 424461. The point at x 638175 also appears in connectlocs.
            shapeNode.AppendNewAttribute(oXMLDocument,
                PathAttribute,
                "m,916v212725,-3175,425450,3175,638175,l1181100,916r,423545l,424461,,916xe");

            // A fixed literal attached in the office namespace under the graphicData name; it is
            // the same on every call and does not depend on Id, Name or the paragraph.
            shapeNode.AppendNewAttribute(oXMLDocument, GraphicDataNode,
                "UEsDBBQABgAIAAAAIQC2gziS/gAAAOEBAAATAAAAW0NvbnRlbnRfVHlwZXNdLnhtbJSRQU7DMBBF&#xA;90jcwfIWJU67QAgl6YK0S0CoHGBkTxKLZGx5TGhvj5O2G0SRWNoz/78nu9wcxkFMGNg6quQqL6RA&#xA;0s5Y6ir5vt9lD1JwBDIwOMJKHpHlpr69KfdHjyxSmriSfYz+USnWPY7AufNIadK6MEJMx9ApD/oD&#xA;OlTrorhX2lFEilmcO2RdNtjC5xDF9pCuTyYBB5bi6bQ4syoJ3g9WQ0ymaiLzg5KdCXlKLjvcW893&#xA;SUOqXwnz5DrgnHtJTxOsQfEKIT7DmDSUCaxw7Rqn8787ZsmRM9e2VmPeBN4uqYvTtW7jvijg9N/y&#xA;JsXecLq0q+WD6m8AAAD//wMAUEsDBBQABgAIAAAAIQA4/SH/1gAAAJQBAAALAAAAX3JlbHMvLnJl&#xA;bHOkkMFqwzAMhu+DvYPRfXGawxijTi+j0GvpHsDYimMaW0Yy2fr2M4PBMnrbUb/Q94l/f/hMi1qR&#xA;JVI2sOt6UJgd+ZiDgffL8ekFlFSbvV0oo4EbChzGx4f9GRdb25HMsYhqlCwG5lrLq9biZkxWOiqY&#xA;22YiTra2kYMu1l1tQD30/bPm3wwYN0x18gb45AdQl1tp5j/sFB2T0FQ7R0nTNEV3j6o9feQzro1i&#xA;OWA14Fm+Q8a1a8+Bvu/d/dMb2JY5uiPbhG/ktn4cqGU/er3pcvwCAAD//wMAUEsDBBQABgAIAAAA&#xA;IQBkzcrdvgMAAMoLAAAOAAAAZHJzL2Uyb0RvYy54bWysVtuO2zYQfS/QfyD4WCCri+W1Law2SDbZ&#xA;oEDSFsgWaB5pirKEUKRC0pY3f5Tv6I91SEo2vdvUclA/SKQ5c85wDjWcm5f7lqMdU7qRosDJVYwR&#xA;E1SWjdgU+M+H+xdLjLQhoiRcClbgR6bxy9uff7rpu5ylspa8ZAoBiNB53xW4NqbLo0jTmrVEX8mO&#xA;CVispGqJganaRKUiPaC3PErj+DrqpSo7JSnTGv594xfxrcOvKkbN71WlmUG8wBCbcU/lnmv7jG5v&#xA;SL5RpKsbOoRBfiCKljQCSA9Qb4ghaKuaZ1BtQ5XUsjJXVLaRrKqGMrcH2E0SP9nNx5p0zO0FkqO7&#xA;Q5r0/wdLf9v9oVBTFngWLzASpAWRHtjeyN3f31AnOUOpTVLf6RxsP3Zgbfav5R7EdhvW3XtJP2sk&#xA;5F1NxIa9Ukr2NSMlBJlYzyhw9Tjagqz7D7IELrI10gHtK9XaDEJOEKCDWI8HgSAeRC1lskySGJYo&#xA;rM0WabpYOgqSj950q807Jh0S2b3XxgtcwsjJUw5bpFII3Rj2F4BVLQfNf4lQjHo0Ugx+T8w/nZrX&#xA;KEtn82w+HKNn4EkAPgCfpwidYnSOIv0RitDJ7+AszyzgmZCn0HwiQ3YZw6n5uTSd6naRzKvk2mUn&#xA;y67dgYaP/D+Fvp4tk8X8Mp2ncISiTT5ModMUklC3ySShU5baPJ1N2Kl6Z/UIzScyzC87TqH500RF&#xA;VvKhgpB6LCp0L4b/YISg9tlyZYtMJ7WtYGGJgXI1TqGE2KpIcvCy1mecoRqEzr6kTnUG9UNnV8kn&#xA;M4OqofPsorBBsNA5u8gZtAidXXkdw/bvIfEK7nd7s3N3sxuM4GZXGMHNvvYluSPG6uVUgSHqgzuk&#xA;LrA/Sk60Vu7Yg3SG5nj/wEkYIj+u0+26oa/Z19A6TdJF6sN+kabz1cDukLIUbgioP7ClLF4NJaRz&#xA;S75UuKUj0yk+FyHPeDtZsKPHaDO+PXhoO2zUH7zRbHx78yFC9/kOex4Nxndo+JydcqmZZ7Bpd2f8&#xA;kH8rW3A1a8mb8r7h3CZcq836jiu0IyDlvfsNAZyYcWHlW80hz87ruxCx+/0bRAs3vkK8aQu8PBiR&#xA;3LYrb0UJsZPckIb7MYTM4Qt1/YttWXzzYvbrve+XLIHtbdayfISGRknfXEIzDINaqq8Y9dBYFlh/&#xA;2RLFMOK/CmiKVkmWQa6Nm2TzRQoTFa6swxUiKEAVGM62H94ZmPk6o7tX0DzdN7bHcVH6SIYJNIxO&#xA;gqG5tR1pOHdWxxb89h8AAAD//wMAUEsDBBQABgAIAAAAIQCSA8N14AAAAAsBAAAPAAAAZHJzL2Rv&#xA;d25yZXYueG1sTI89T8MwEIZ3JP6DdUhs1A7QpErjVAipGwKawtDNTY4kYJ9D7Lbh33OdYHw/9N5z&#xA;xWpyVhxxDL0nDclMgUCqfdNTq+Ftu75ZgAjRUGOsJ9TwgwFW5eVFYfLGn2iDxyq2gkco5EZDF+OQ&#xA;SxnqDp0JMz8gcfbhR2ciy7GVzWhOPO6svFUqlc70xBc6M+Bjh/VXdXAagq3615fqfXu3+/RP2fP3&#xA;Ot3UVuvrq+lhCSLiFP/KcMZndCiZae8P1ARhNcyVYvSo4T7JEhDcSBcpO3t2snkGsizk/x/KXwAA&#xA;AP//AwBQSwECLQAUAAYACAAAACEAtoM4kv4AAADhAQAAEwAAAAAAAAAAAAAAAAAAAAAAW0NvbnRl&#xA;bnRfVHlwZXNdLnhtbFBLAQItABQABgAIAAAAIQA4/SH/1gAAAJQBAAALAAAAAAAAAAAAAAAAAC8B&#xA;AABfcmVscy8ucmVsc1BLAQItABQABgAIAAAAIQBkzcrdvgMAAMoLAAAOAAAAAAAAAAAAAAAAAC4C&#xA;AABkcnMvZTJvRG9jLnhtbFBLAQItABQABgAIAAAAIQCSA8N14AAAAAsBAAAPAAAAAAAAAAAAAAAA&#xA;ABgGAABkcnMvZG93bnJldi54bWxQSwUGAAAAAAQABADzAAAAJQcAAAAA&#xA;",
                "urn:schemas-microsoft-com:office:office");



            

            // MiterNode supplies the joinstyle value "miter" here, serving as a value rather than
            // as an element name.
            XmlNode strokeNode = oXMLDocument.CreateElement("stroke", "urn:schemas-microsoft-com:vml");
            strokeNode.AppendNewAttribute(oXMLDocument, JoinStyleAttribute, MiterNode);

            // The formulas element is appended empty.
            XmlNode formulasNode = oXMLDocument.CreateElement("formulas", "urn:schemas-microsoft-com:vml");

            XmlNode pathNode = oXMLDocument.CreateElement("path", "urn:schemas-microsoft-com:vml");
            // The text rectangle covers the whole coordinate space from 0,0 to 1181100,424461, so
            // text may use the full shape.
            pathNode.AppendNewAttribute(oXMLDocument, "textboxrect", "0,0,1181100,424461");
            pathNode.AppendNewAttribute(oXMLDocument, ConnectTypeAttribute, @"custom", @"urn:schemas-microsoft-com:office:office");
            // Six connection points with six matching zero angles; the first and last points are
            // both 0,803, which closes the list back on its start.
            pathNode.AppendNewAttribute(oXMLDocument, @"connectlocs", @"0,803;638175,803;1181100,803;1181100,372278;0,372278;0,803", "urn:schemas-microsoft-com:office:office");
            pathNode.AppendNewAttribute(oXMLDocument, @"connectangles", @"0,0,0,0,0,0", "urn:schemas-microsoft-com:office:office");
            

            XmlNode textboxNode = oXMLDocument.CreateElement(TextboxNode, @"urn:schemas-microsoft-com:vml");
            // mso-fit-shape-to-text:t lets the shape grow to its text, and the next-textbox link
            // names this shape's own fixed id.
            textboxNode.AppendNewAttribute(oXMLDocument, StyleAttribute, @"mso-next-textbox:#Textové pole 2;mso-fit-shape-to-text:t");
            // Zero insets so the text sits against the shape's edges, matching the zero insets in
            // the DrawingML body properties.
            textboxNode.AppendNewAttribute(oXMLDocument, InsetAttribute, @"0,0,0,0");

            XmlNode txbxContentNode = oXMLDocument.CreateElement(TextboxContentNode, @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The anchorlock element is created in the office word namespace and appended without
            // attributes.
            XmlNode anchorLockNode = oXMLDocument.CreateElement("anchorlock", @"urn:schemas-microsoft-com:office:word");

            // Whitespace-only text counts as blank. The assignment writes Name into TextContent
            // itself, so it lasts after this call; for example, with Name "Field1" and Text "  ",
            // Text becomes "Field1" for every later build.
            if (string.IsNullOrEmpty( this.TextContent.Text.Trim()))
                 this.TextContent.Text = this.Name;

            // The paragraph is rendered after the substitution above, so the text box never comes
            // out blank when Name is not blank.
            txbxContentNode.AppendChild(this.TextContent.CreateWordParagraphNode(oXMLDocument));
            
            // The text box content goes in before the textbox is attached to the shape. The
            // shape's children then follow the order stroke, formulas, path, textbox, anchorlock.
            textboxNode.AppendChild(txbxContentNode);
            shapeNode.AppendChild(strokeNode);
            shapeNode.AppendChild(formulasNode);
            shapeNode.AppendChild(pathNode);
            shapeNode.AppendChild(textboxNode);
            shapeNode.AppendChild(anchorLockNode);
            
            rtrNode.AppendChild(shapeNode);

            return rtrNode;
        }
      

        /// <summary>
        /// Builds the VML shape for the Fallback branch. It takes its id from Name and its type
        /// from Id, carries a fixed style and fill, draws no stroke, and holds a textbox with the
        /// rendered paragraph and a w10 wrap element.
        /// </summary>
        private XmlNode CreateShapeNode(XmlDocument oXMLDocument)
        {
            XmlNode rtrNode = oXMLDocument.CreateElement(ShapeNode, @"urn:schemas-microsoft-com:vml");
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(IdAttribute));
            // The shape id is Name, while the pict shape in CreatePict uses a fixed id; an empty
            // Name gives id="".
            rtrNode.Attributes[IdAttribute].Value = this.Name;
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(StyleAttribute));
            // Fixed absolute placement at margin 0,0, 91pt wide by 14.15pt tall, with z-index
            // 251660288; that z-index matches the relativeHeight on the DrawingML anchor.
            rtrNode.Attributes[StyleAttribute].Value = "position:absolute;margin-left:0;margin-top:0;width:91pt;height:14.15pt;z-index:251660288;visibility:visible;mso-wrap-style:none;mso-width-percent:0;mso-height-percent:0;mso-wrap-distance-left:0;mso-wrap-distance-top:0;mso-wrap-distance-right:0;mso-wrap-distance-bottom:0;mso-position-horizontal:left;mso-position-horizontal-relative:text;mso-position-vertical:top;mso-position-vertical-relative:line;mso-width-percent:0;mso-height-percent:0;mso-width-relative:margin;mso-height-relative:margin;v-text-anchor:top";
            // The attribute is created without a prefix, so its qualified name is the bare local
            // name and the string indexer on the next line finds it.
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(SpidAttribute, @"urn:schemas-microsoft-com:office:office"));
            rtrNode.Attributes[SpidAttribute].Value = @"_x0000_s1026";
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(FillColorArrtibute));
            // The fill colour keeps the bracketed suffix after the hex value exactly as written,
            // unlike the plain #d8d8d8 used in CreatePict.
            rtrNode.Attributes[FillColorArrtibute].Value = @"#d8d8d8 [2732]";
            // stroked="f" together with strokeweight 0 leaves the shape without a visible border.
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(StrokedAttribute));
            rtrNode.Attributes[StrokedAttribute].Value = @"f";
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(StrokeWeightAttribute));
            rtrNode.Attributes[StrokeWeightAttribute].Value = @"0";

            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(TypeAttribute));
            // type is the decimal text of Id, the same text that CreateShapeTypeNode writes as the
            // shapetype id; for example, Id = 7 gives type="7" on the shape and id="7" on the
            // shapetype.
            rtrNode.Attributes[TypeAttribute].Value = this.Id.ToString();

            XmlNode textboxNode = oXMLDocument.CreateElement(TextboxNode, @"urn:schemas-microsoft-com:vml");
            // Zero insets on the textbox, as in the pict shape.
            textboxNode.Attributes.Append(oXMLDocument.CreateAttribute(InsetAttribute));
            textboxNode.Attributes[InsetAttribute].Value = @"0,0,0,0";
            XmlNode txbxContentNode = oXMLDocument.CreateElement(TextboxContentNode, @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // The wrap element sets square wrapping with anchory="line", in the office word
            // namespace.
            XmlNode wrapNode = oXMLDocument.CreateElement(WrapNode, @"urn:schemas-microsoft-com:office:word");
            wrapNode.Attributes.Append(oXMLDocument.CreateAttribute(TypeAttribute));
            wrapNode.Attributes[TypeAttribute].Value = @"square";
            wrapNode.Attributes.Append(oXMLDocument.CreateAttribute(AnchoryAttribute));
            wrapNode.Attributes[AnchoryAttribute].Value = @"line";

            
            // The paragraph is rendered without the Name substitution that CreatePict performs.
            txbxContentNode.AppendChild(this.TextContent.CreateWordParagraphNode(oXMLDocument));
            // The textbox comes before the wrap element in the output because of this append
            // order.
            textboxNode.AppendChild(txbxContentNode);
            rtrNode.AppendChild(textboxNode);
            rtrNode.AppendChild(wrapNode);
            return rtrNode;
        }

        /// <summary>
        /// Builds a VML shapetype with its id taken from Id, a 21600 by 21600 coordinate space and
        /// a path inside it. It has a miter-joined stroke and a path child marked gradientshapeok
        /// with rect connections.
        /// </summary>
        private XmlNode CreateShapeTypeNode( XmlDocument oXMLDocument)
        {
            
            XmlNode rtrNode = oXMLDocument.CreateElement(ShapeTypeNode, @"urn:schemas-microsoft-com:vml");
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(IdAttribute));
            // Uses the same decimal text of Id as the fallback shape's type attribute; changing
            // how one is formatted without the other breaks the match.
            rtrNode.Attributes[IdAttribute].Value = this.Id.ToString();
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(CoordinateSizeAttribute));
            rtrNode.Attributes[CoordinateSizeAttribute].Value = @"21600,21600";
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(SptAttribute, @"urn:schemas-microsoft-com:office:office"));
            rtrNode.Attributes[SptAttribute].Value = @"202";
            rtrNode.Attributes.Append(oXMLDocument.CreateAttribute(PathAttribute));
            // Every coordinate in the path lies within the 0 to 21600 range set by coordsize.
            rtrNode.Attributes[PathAttribute].Value = @"m,l,21600r21600,l21600,xe";

            XmlNode strokeNode = oXMLDocument.CreateElement(StrokeNode, @"urn:schemas-microsoft-com:vml");
            strokeNode.Attributes.Append(oXMLDocument.CreateAttribute(JoinStyleAttribute));
            strokeNode.Attributes[JoinStyleAttribute].Value = MiterNode;

            XmlNode pathNode = oXMLDocument.CreateElement(PathNode, @"urn:schemas-microsoft-com:vml");
            pathNode.Attributes.Append(oXMLDocument.CreateAttribute(GradientShapeOkAttribute));
            pathNode.Attributes[GradientShapeOkAttribute].Value = @"t";
            // connecttype is created in the office namespace without a prefix, so the indexer on
            // the next line looks it up by its bare name "connecttype".
            pathNode.Attributes.Append(oXMLDocument.CreateAttribute(ConnectTypeAttribute, @"urn:schemas-microsoft-com:office:office"));
            pathNode.Attributes[ConnectTypeAttribute].Value = @"rect";

            // The stroke goes before the path in the output, in the order appended here.
            rtrNode.AppendChild(strokeNode);
            rtrNode.AppendChild(pathNode);

            

            return rtrNode;
        }

        #endregion
    }
}
