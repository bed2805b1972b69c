namespace LORROREL.StepperBoard
{
    /// <summary>
    /// A class that provides a link between create classes and the IO, logging and persistent connection classes.
    /// While code based on the raw IO would also work, this class should save most users the effort of attaching
    /// an individually created instance to the communications port as a route.
    /// </summary>
    public class StepperBoardIOClassBuilder : StepperBoardIO
    {
        /// <summary>
        /// Set the defaults.
        /// </summary>
        public StepperBoardIOClassBuilder()
            : base()
        {
        }

        /// <summary>
        /// Creates a BC2D15NCStepper object and connects it to this io route
        /// </summary>
        /// <returns>BC2D15NCStepper object</returns>
        public BC2D15NCStepper CreateBC2D15NCStepperRef()
        {
            // Every call builds a new object, so calling this twice gives two separate boards,
            // each connected to this route.
            BC2D15NCStepper bc2d15ncR = new BC2D15NCStepper();
            // The board is attached to this builder's own route, because the builder is itself the
            // StepperBoardIO it inherits from. A board made by one builder is connected to that
            // builder instance and no other.
            BoardConnect(bc2d15ncR);
            // Connecting happens before the return, so a caller never gets back a board that was
            // not passed through BoardConnect. If BoardConnect throws, the new object leaves with
            // the exception and never reaches the caller.
            return bc2d15ncR;
        }
        /// <summary>
        /// Creates a BC2D15NCStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>BC2D15NCStepper object</returns>
        public BC2D15NCStepper CreateBC2D15NCStepperRef(string strRoute)
        {
            // strRoute goes to the board's constructor unchanged. This method does no null or
            // empty check of its own, so any handling of such values is left to that constructor.
            BC2D15NCStepper bc2d15ncR = new BC2D15NCStepper(strRoute);
            // Whatever the constructor does with strRoute is finished before BoardConnect runs.
            // Supplying the route after this call would mean changing a board that is already
            // connected.
            BoardConnect(bc2d15ncR);
            return bc2d15ncR;
        }
        /// <summary>
        /// Creates a BC2D15PotRouter object and connects it to this io route
        /// </summary>
        /// <returns>BC2D15PotRouter object</returns>
        public BC2D15PotRouter CreateBC2D15PotRouterRef()
        {
            // Every Create...Ref method in this class keeps the same order: create, connect,
            // return. A new board type added here should follow that order so it comes back
            // already connected, like the others.
            BC2D15PotRouter bc2d15potrR = new BC2D15PotRouter();
            BoardConnect(bc2d15potrR);
            return bc2d15potrR;
        }
        /// <summary>
        /// Creates a BC2D15PotRouter object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>BC2D15PotRouter object</returns>
        public BC2D15PotRouter CreateBC2D15PotRouterRef(string strRoute)
        {
            // The two overloads differ only in which constructor runs. Both connect the result in
            // the same way.
            BC2D15PotRouter bc2d15potrR = new BC2D15PotRouter(strRoute);
            BoardConnect(bc2d15potrR);
            return bc2d15potrR;
        }
        /// <summary>
        /// Creates a BC2D15PotStepper object and connects it to this io route
        /// </summary>
        /// <returns>BC2D15PotStepper object</returns>
        public BC2D15PotStepper CreateBC2D15PotStepperRef()
        {
            BC2D15PotStepper BC2D15PSr = new BC2D15PotStepper();
            BoardConnect(BC2D15PSr);
            return BC2D15PSr;
        }
        /// <summary>
        /// Creates a BC2D15PotStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>BC2D15PotStepper object</returns>
        public BC2D15PotStepper CreateBC2D15PotStepperRef(string strRoute)
        {
            BC2D15PotStepper BC2D15PSr = new BC2D15PotStepper(strRoute);
            BoardConnect(BC2D15PSr);
            return BC2D15PSr;
        }
        /// <summary>
        /// Creates a BC4E15NCRouter object and connects it to this io route
        /// </summary>
        /// <returns>BC4E15NCRouter object</returns>
        public BC4E15NCRouter CreateBC4E15NCRouterRef()
        {
            // This class holds no field for the created board. The returned reference is the only
            // one these methods hand out, so a caller that drops it cannot get the board back from
            // the builder.
            BC4E15NCRouter bcnefcr = new BC4E15NCRouter();
            BoardConnect(bcnefcr);
            return bcnefcr;
        }
        /// <summary>
        /// Creates a BC4E15NCRouter object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>BC4E15NCRouter object</returns>
        public BC4E15NCRouter CreateBC4E15NCRouterRef(string strRoute)
        {
            BC4E15NCRouter bcnefcr = new BC4E15NCRouter(strRoute);
            BoardConnect(bcnefcr);
            return bcnefcr;
        }
        /// <summary>
        /// Creates a BC4E15PotRouter object and connects it to this io route
        /// </summary>
        /// <returns>BC4E15PotRouter object</returns>
        public BC4E15PotRouter CreateBC4E15PotRouterRef()
        {
            BC4E15PotRouter bcnefpr = new BC4E15PotRouter();
            BoardConnect(bcnefpr);
            return bcnefpr;
        }
        /// <summary>
        /// Creates a BC4E15PotRouter object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>BC4E15PotRouter object</returns>
        public BC4E15PotRouter CreateBC4E15PotRouterRef(string strRoute)
        {
            BC4E15PotRouter bcnefpr = new BC4E15PotRouter(strRoute);
            BoardConnect(bcnefpr);
            return bcnefpr;
        }
        /// <summary>
        /// Creates a BinaryRoutedBoard object and connects it to this io route
        /// </summary>
        /// <returns>BinaryRoutedBoard object</returns>
        public BinaryRoutedBoard CreateBinaryRoutedBoardRef()
        {
            // With no argument, the board gets whatever defaults its own constructor sets. This
            // method adds nothing to them.
            BinaryRoutedBoard bc = new BinaryRoutedBoard();
            BoardConnect(bc);
            return bc;
        }
        /// <summary>
        /// Creates a BinaryRoutedBoard object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>BinaryRoutedBoard object</returns>
        public BinaryRoutedBoard CreateBinaryRoutedBoardRef(string strRoute)
        {
            // Passing the same strRoute to two calls gives two distinct boards with that route,
            // both connected. This class makes no check for duplicate routes.
            BinaryRoutedBoard bc = new BinaryRoutedBoard(strRoute);
            BoardConnect(bc);
            return bc;
        }
        /// <summary>
        /// Creates a GenStepper object and connects it to this io route
        /// </summary>
        /// <returns>GenStepper object</returns>
        public GenStepper CreateGenStepperRef()
        {
            // Nothing in this method depends on earlier calls, so boards of different types can be
            // created in any order on the same builder.
            GenStepper GenStepperr = new GenStepper();
            BoardConnect(GenStepperr);
            return GenStepperr;
        }
        /// <summary>
        /// Creates a GenStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>GenStepper object</returns>
        public GenStepper CreateGenStepperRef(string strRoute)
        {
            GenStepper GenStepperr = new GenStepper(strRoute);
            BoardConnect(GenStepperr);
            return GenStepperr;
        }
        /// <summary>
        /// Creates a NCStepper object and connects it to this io route
        /// </summary>
        /// <returns>NCStepper object</returns>
        public NCStepper CreateNCStepperRef()
        {
            NCStepper NCStepperr = new NCStepper();
            BoardConnect(NCStepperr);
            return NCStepperr;
        }
        /// <summary>
        /// Creates a NCStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>NCStepper object</returns>
        public NCStepper CreateNCStepperRef(string strRoute)
        {
            NCStepper NCStepperr = new NCStepper(strRoute);
            BoardConnect(NCStepperr);
            return NCStepperr;
        }
        /// <summary>
        /// Creates a NCRouter2D object and connects it to this io route
        /// </summary>
        /// <returns>NCRouter2D object</returns>
        public NCRouter2D CreateNCRouter2DRef()
        {
            NCRouter2D ncr = new NCRouter2D();
            BoardConnect(ncr);
            return ncr;
        }
        /// <summary>
        /// Creates a NCRouter2D object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>NCRouter2D object</returns>
        public NCRouter2D CreateNCRouter2DRef(string strRoute)
        {
            NCRouter2D ncr = new NCRouter2D(strRoute);
            BoardConnect(ncr);
            return ncr;
        }
        /// <summary>
        /// Creates a NCRouter4D object and connects it to this io route
        /// </summary>
        /// <returns>NCRouter4D object</returns>
        public NCRouter4D CreateNCRouter4DRef()
        {
            NCRouter4D ncr = new NCRouter4D();
            BoardConnect(ncr);
            return ncr;
        }
        /// <summary>
        /// Creates a NCRouter4D object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>NCRouter4D object</returns>
        public NCRouter4D CreateNCRouter4DRef(string strRoute)
        {
            NCRouter4D ncr = new NCRouter4D(strRoute);
            BoardConnect(ncr);
            return ncr;
        }
        /// <summary>
        /// Creates a NCStepper4D object and connects it to this io route
        /// </summary>
        /// <returns>NCStepper4D object</returns>
        public NCStepper4D CreateNCStepper4DRef()
        {
            NCStepper4D NCStepperr = new NCStepper4D();
            BoardConnect(NCStepperr);
            return NCStepperr;
        }
        /// <summary>
        /// Creates a NCStepper4D object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>NCStepper4D object</returns>
        public NCStepper4D CreateNCStepper4DRef(string strRoute)
        {
            NCStepper4D NCStepperr = new NCStepper4D(strRoute);
            BoardConnect(NCStepperr);
            return NCStepperr;
        }
        /// <summary>
        /// Creates a PotStepper object and connects it to this io route
        /// </summary>
        /// <returns>PotStepper object</returns>
        public PotStepper CreatePotStepperRef()
        {
            PotStepper PotStepperr = new PotStepper();
            BoardConnect(PotStepperr);
            return PotStepperr;
        }
        /// <summary>
        /// Creates a PotStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>PotStepper object</returns>
        public PotStepper CreatePotStepperRef(string strRoute)
        {
            PotStepper PotStepperr = new PotStepper(strRoute);
            BoardConnect(PotStepperr);
            return PotStepperr;
        }
        /// <summary>
        /// Creates a PotStepper4D object and connects it to this io route
        /// </summary>
        /// <returns>PotStepper4D object</returns>
        public PotStepper4D CreatePotStepper4DRef()
        {
            PotStepper4D PotStepperr = new PotStepper4D();
            BoardConnect(PotStepperr);
            return PotStepperr;
        }
        /// <summary>
        /// Creates a PotStepper4D object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>PotStepper4D object</returns>
        public PotStepper4D CreatePotStepper4DRef(string strRoute)
        {
            PotStepper4D PotStepperr = new PotStepper4D(strRoute);
            BoardConnect(PotStepperr);
            return PotStepperr;
        }
        /// <summary>
        /// Creates a RelayStepper object and connects it to this io route
        /// </summary>
        /// <returns>RelayStepper object</returns>
        public RelayStepper CreateRelayStepperRef()
        {
            RelayStepper relay = new RelayStepper();
            BoardConnect(relay);
            return relay;
        }
        /// <summary>
        /// Creates a RelayStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>RelayStepper object</returns>
        public RelayStepper CreateRelayStepperRef(string strRoute)
        {
            RelayStepper relay = new RelayStepper(strRoute);
            BoardConnect(relay);
            return relay;
        }
        /// <summary>
        /// Creates a SD4DFifoNCStepper object and connects it to this io route
        /// </summary>
        /// <returns>SD4DFifoNCStepper object</returns>
        public SD4DFifoNCStepper CreateSD4DFifoNCStepperRef()
        {
            SD4DFifoNCStepper SD4DPm = new SD4DFifoNCStepper();
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DFifoNCStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>SD4DFifoNCStepper object</returns>
        public SD4DFifoNCStepper CreateSD4DFifoNCStepperRef(string strRoute)
        {
            SD4DFifoNCStepper SD4DPm = new SD4DFifoNCStepper(strRoute);
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DFifoStepper object and connects it to this io route
        /// </summary>
        /// <returns>SD4DFifoStepper object</returns>
        public SD4DFifoStepper CreateSD4DFifoStepperRef()
        {
            SD4DFifoStepper SD4DPm = new SD4DFifoStepper();
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DFifoStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>SD4DFifoStepper object</returns>
        public SD4DFifoStepper CreateSD4DFifoStepperRef(string strRoute)
        {
            SD4DFifoStepper SD4DPm = new SD4DFifoStepper(strRoute);
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DNCRouter object and connects it to this io route
        /// </summary>
        /// <returns>SD4DNCRouter object</returns>
        public SD4DNCRouter CreateSD4DNCRouterRef()
        {
            SD4DNCRouter SD4DPm = new SD4DNCRouter();
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DNCRouter object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>SD4DNCRouter object</returns>
        public SD4DNCRouter CreateSD4DNCRouterRef(string strRoute)
        {
            SD4DNCRouter SD4DPm = new SD4DNCRouter(strRoute);
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DPGenIO object and connects it to this io route
        /// </summary>
        /// <returns>SD4DPGenIO object</returns>
        public SD4DPGenIO CreateSD4DPGenIORef()
        {
            SD4DPGenIO SD4DPm = new SD4DPGenIO();
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DPGenIO object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>SD4DPGenIO object</returns>
        public SD4DPGenIO CreateSD4DPGenIORef(string strRoute)
        {
            SD4DPGenIO SD4DPm = new SD4DPGenIO(strRoute);
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DPotRouter object and connects it to this io route
        /// </summary>
        /// <returns>SD4DPotRouter object</returns>
        public SD4DPotRouter CreateSD4DPotRouterRef()
        {
            SD4DPotRouter SD4DPm = new SD4DPotRouter();
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SD4DPotRouter object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>SD4DPotRouter object</returns>
        public SD4DPotRouter CreateSD4DPotRouterRef(string strRoute)
        {
            SD4DPotRouter SD4DPm = new SD4DPotRouter(strRoute);
            BoardConnect(SD4DPm);
            return SD4DPm;
        }
        /// <summary>
        /// Creates a SerRoute object and connects it to this io route
        /// </summary>
        /// <returns>SerRoute object</returns>
        public SerRoute CreateSerRouteRef()
        {
            // SerRoute is built and connected in the same way as the board types, so it is
            // attached to this route just like them.
            SerRoute serr = new SerRoute();
            BoardConnect(serr);
            return serr;
        }
        /// <summary>
        /// Creates a SerRoute object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>SerRoute object</returns>
        public SerRoute CreateSerRouteRef(string strRoute)
        {
            // The route string is passed through here as with the board types. An empty or null
            // strRoute reaches the SerRoute constructor as it stands.
            SerRoute serr = new SerRoute(strRoute);
            BoardConnect(serr);
            return serr;
        }
        /// <summary>
        /// Creates a UCDualStepper object and connects it to this io route
        /// </summary>
        /// <returns>UCDualStepper object</returns>
        public UCDualStepper CreateUCDualStepperRef()
        {
            // The instance is created and connected in one step, so there is no point between the
            // two calls where a caller can configure the object before BoardConnect sees it.
            UCDualStepper UCDualStepperr = new UCDualStepper();
            BoardConnect(UCDualStepperr);
            return UCDualStepperr;
        }
        /// <summary>
        /// Creates a UCDualStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>UCDualStepper object</returns>
        public UCDualStepper CreateUCDualStepperRef(string strRoute)
        {
            // Any setup the caller needs beyond strRoute has to be done on the returned object,
            // after it is already connected.
            UCDualStepper UCDualStepperr = new UCDualStepper(strRoute);
            BoardConnect(UCDualStepperr);
            return UCDualStepperr;
        }
        /// <summary>
        /// Creates a UCNCStepper object and connects it to this io route
        /// </summary>
        /// <returns>UCNCStepper object</returns>
        public UCNCStepper CreateUCNCStepperRef()
        {
            UCNCStepper UCStepperr = new UCNCStepper();
            BoardConnect(UCStepperr);
            return UCStepperr;
        }
        /// <summary>
        /// Creates a UCNCStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>UCNCStepper object</returns>
        public UCNCStepper CreateUCNCStepperRef(string strRoute)
        {
            UCNCStepper UCStepperr = new UCNCStepper(strRoute);
            BoardConnect(UCStepperr);
            return UCStepperr;
        }
        /// <summary>
        /// Creates a UCPotStepper object and connects it to this io route
        /// </summary>
        /// <returns>UCPotStepper object</returns>
        public UCPotStepper CreateUCPotStepperRef()
        {
            UCPotStepper UCStepperr = new UCPotStepper();
            BoardConnect(UCStepperr);
            return UCStepperr;
        }
        /// <summary>
        /// Creates a UCPotStepper object and connects it to this io route
        /// passing route parameter strRoute to the created boardroute
        /// </summary>
        /// <returns>UCPotStepper object</returns>
        public UCPotStepper CreateUCPotStepperRef(string strRoute)
        {
            UCPotStepper UCStepperr = new UCPotStepper(strRoute);
            BoardConnect(UCStepperr);
            return UCStepperr;
        }
    }
}
