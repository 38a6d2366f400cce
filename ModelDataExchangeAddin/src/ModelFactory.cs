/*
 * Mirrors a tree of database elements as a tree of IComponent objects by walking it breadth-first
 * and turning each element into a component chosen by its TYPE attribute. initFactory must run
 * first; it sets the qualifier, the root element and an empty Composite that getRoot later
 * returns. buildModel() makes the root element's component, fills its subtree through
 * makeComponent, and attaches it under that Composite. Piping fittings and nozzles follow their
 * catalogue reference, record it in mScomponent and mCurrentElement, and walk its geometry set;
 * the parameterised primitives met in that nested walk read those two fields to evaluate their
 * attribute expressions. Tubes found after nozzles, fittings and branches are attached straight
 * under the shared root Composite, not under the item that found them.
 */
using System.Collections.Generic;
using Aveva.Pdms.Database;
using Aveva.Pdms.Geometry;
using DataExchangeFacade;

namespace Aveva.Addin.ModelDataExchangeAddin
{
   /// <summary>
   /// One instance holds the state of one export: calling initFactory again replaces the root
   /// Composite and the qualifier element, while mScomponent and mCurrentElement keep whatever the
   /// last piping maker stored.
   /// </summary>
   class ModelFactory 
   {
      /// <summary>
      /// Catalogue element of the nozzle or fitting being built; set by each piping maker before it
      /// walks that element's geometry set, and read by the parameterised primitives (SBOX, SCYL,
      /// LCYL, SCTO, SDSH, LSNO, SPVE). It is null until the first such maker runs.
      /// </summary>
      private DbElement mScomponent;
      /// <summary>
      /// Design element whose catalogue geometry is being walked; paired with mScomponent and set
      /// at the same moment, so the two always describe the same fitting.
      /// </summary>
      private DbElement mCurrentElement;
      
      /// <summary>
      /// One qualifier object is reused for every POS, ORI, HDIR and LDIR read, so changing its
      /// wrtQualifier changes how every later read is qualified.
      /// </summary>
      private DbQualifier mQualifier = new DbQualifier();

      /// <summary>
      /// Element whose subtree buildModel() converts; set only by initFactory.
      /// </summary>
      private DbElement mRootElement;

      /// <summary>
      /// Top-level Composite returned by getRoot; it receives the root element's component and
      /// every tube that makeTubing finds during the walk.
      /// </summary>
      private IComponent mRoot;


      /// <summary>
      /// Replaces only the qualifier element; the root element and root Composite stay as
      /// initFactory left them, so this affects attribute reads made after the call.
      /// </summary>
      public void setQualifier(DbElement elem) 
      {
        mQualifier.wrtQualifier = elem;
      }

      /// <summary>
      /// Returns null until initFactory has run.
      /// </summary>
      public IComponent getRoot() 
      {
        return mRoot;
      }

      /// <summary>
      /// Must be called before buildModel(), which reads mRootElement and adds to mRoot; the root
      /// element also becomes the qualifier element, so the reads that pass mQualifier are
      /// qualified by the element being exported.
      /// </summary>
      public void initFactory(DbElement  rootElem)
      {
        mQualifier.wrtQualifier = rootElem;
        mRootElement = rootElem;
        mRoot = new Composite();
      }


      /// <summary>
      /// Builds the root element's own component first, because the breadth-first overload only
      /// creates components for descendants of the node it is given.
      /// </summary>
      public void buildModel()
      {
        IComponent child = makeComponent(mRootElement);
        buildModel(mRootElement, child);
        // The root component is attached after the walk, so any tubes that makeTubing added to
        // mRoot during traversal come before it among mRoot's children.
        mRoot.addChild(child);
      }
    
        /// <summary>
        /// 构建三维模型
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="root"></param>
      public void buildModel(DbElement elem, IComponent root)
      {
        // Two queues advance in lockstep: the head of dbElemQueue and the head of componentQueue
        // are always an element and the component built for it, so each member's component can be
        // added under its parent's component. Example: root has members A and B, and A has member
        // C; the queue runs root, A, B, C, and C's component is added under A's.
        Queue<DbElement> dbElemQueue = new Queue<DbElement>();
        Queue<IComponent> componentQueue = new Queue<IComponent>();

        IComponent cur = root;
        DbElement current = elem;
        dbElemQueue.Enqueue(current);
        componentQueue.Enqueue(cur);

        while (dbElemQueue.Count != 0)
        {
          // Peek rather than Dequeue, so that the entries for the current pair stay at the front
          // while its members are appended behind them.
          current = dbElemQueue.Peek();
          cur = componentQueue.Peek();

          // Each member gets exactly one new component. An element without members just falls
          // through to the dequeue. If the start element has no members, root is left without
          // children.
          foreach (DbElement e in current.Members())
          {
            // A nozzle or fitting builds its own catalogue geometry in a separate call with
            // separate queues before it returns here. Its design members are then queued as well
            // and later added under the same component.
            IComponent child = makeComponent(e);
            cur.addChild(child);
            dbElemQueue.Enqueue(e);
            componentQueue.Enqueue(child);
          }
          // Both queues are dequeued together after the members are queued, so the pairing
          // invariant holds for the next pass.
          dbElemQueue.Dequeue();
          componentQueue.Dequeue();
        }
      }

        /// <summary>
        /// 构建模型
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>

      public IComponent makeComponent(DbElement elem)
      {
          // Name and type are read before dispatch and applied to whatever the chosen maker
          // returns, so every component carries them, including the empty Composite used for
          // unknown types.
          string name = elem.GetString(DbAttributeInstance.NAME);
          string type = elem.GetString(DbAttributeInstance.TYPE);
          IComponent cur = null;

          // Plain string comparisons on the TYPE value; a type that matches none of the listed
          // strings reaches the final else.
          if (type == "SITE")
          {
              cur = makeSite(elem);
          }
          else if (type == "ZONE")
          {
              cur = makeZone(elem);
          }
          else if (type == "EQUI")
          {
              cur = makeEquipment(elem);
          }
          else if (type == "NOZZ")
          {
              cur = makeNozzle(elem);
          }
          else if (type == "BOX")
          {
              cur = makeBox(elem);
          }
          else if (type == "NBOX")
          {
              cur= makeNegativeBox(elem);
          }
          else if (type == "SBOX")
          {
              cur = makeSbox(elem);
          }
          else if (type == "CYLI")
          {
              cur = makeCylinder(elem);
          }
          else if (type == "NCYL")
          {
              cur = makeNegativeCylinder(elem);
          }
          else if (type == "SCYL")
          {
              cur = makeScylinder(elem);
          }
          else if (type == "LCYL")
          {
              cur = makeLcylinder(elem);
          }
          else if (type == "CONE")
          {
              cur = makeCone(elem);
          }
          else if (type == "DISH")
          {
              cur = makeDish(elem);
          }
          else if (type == "CTOR")
          {
              cur = makeCircularTorus(elem);
          }
          else if (type == "SCTO")
          {
              cur = makeSctorus(elem);
          }
          else if (type == "SDSH")
          {
              cur = makeSdish(elem);
          }
          else if (type == "LSNO")
          {
              cur = makeLsnout(elem);
          }
          else if (type == "EXTR")
          {
              cur = makeExtrusion(elem);
          }
          else if (type == "REVO")
          {
              cur = makeRevolution(elem);
          }
          else if (type == "LOOP")
          {
              cur = makeLoop(elem);
          }
          else if (type == "VERT")
          {
              cur = makeVertex(elem);
          }
          else if (type == "PYRA")
          {
              cur = makePyramid(elem);
          }
          else if (type == "BRAN")
          {
              cur = makeBranch(elem);
          }
          else if (type == "FLAN")
          {
              cur = makeFlange(elem);
          }
          else if (type == "TEE")
          {
              cur = makeTee(elem);
          }
          else if (type == "VALV")
          {
              cur = makeValve(elem);
          }
          else if (type == "ELBO")
          {
              cur = makeElbow(elem);
          }
          else if (type == "REDU")
          {
              cur = makeReducer(elem);
          }
          else if (type == "WELD")
          {
              cur = makeWeld(elem);
          }
          else if (type == "CAP")
          {
              cur = makeCap(elem);
          }
          else if (type == "SCTN")
          {
              cur = makeSection(elem);
          }
          else if (type == "SPVE")
          {
              cur = makeSpVertex(elem);
          }
          else
          {
              // Unknown types still get a node, an empty Composite. The breadth-first walk still
              // queues the element, so its members are converted beneath that node. Example: a
              // type "PIPE" element becomes a Composite named after it with type "PIPE", and its
              // members become its children.
              cur = makeNull(elem);
          }

          // These are set after the maker returns, so makers do not need to know the element's
          // name or type.
          cur.setName(name);
          cur.setType(type);
          return cur;
      }


      /// <summary>
      /// SITE, ZONE and EQUI are handled the same way: a Composite with DESC as its description and
      /// qualified POS and ORI. Their children come from the breadth-first walk.
      /// </summary>
      public IComponent makeSite(DbElement elem)
      {
        Composite scur = new Composite();
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);
        scur.setDescription(elem.GetString(DbAttributeInstance.DESC));
        scur.setPosition(dPos);
        scur.setOrientation(dOri);
        return scur;
      }

      /// <summary>
      /// Same construction as makeSite.
      /// </summary>
      public IComponent makeZone(DbElement elem)
      {
        Composite scur = new Composite();
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);
        scur.setDescription(elem.GetString(DbAttributeInstance.DESC));
        scur.setPosition(dPos);
        scur.setOrientation(dOri);
        return scur;
      }

      /// <summary>
      /// Same construction as makeSite; nozzles among the members are converted by makeNozzle
      /// during the walk.
      /// </summary>
      public IComponent makeEquipment(DbElement elem)
      {
        Composite scur = new Composite();
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);
        scur.setDescription(elem.GetString(DbAttributeInstance.DESC));
        scur.setPosition(dPos);
        scur.setOrientation(dOri);
        return scur;
      }

      /// <summary>
      /// The nozzle's shape is taken from catalogue geometry. Its own POS and ORI are set after
      /// that geometry has been added under it.
      /// </summary>
      public IComponent makeNozzle(DbElement elem)
      {
        Nozzle nozzle = new Nozzle();
        DbElement catRef = elem.GetElement(DbAttributeInstance.CATR);
        // Two CATR hops are taken here: from the nozzle to catRef, then from catRef to the element
        // stored as mScomponent. makeFlange does the same, while the other fittings take one hop.
        mScomponent = catRef.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);
        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
       
        // mScomponent and mCurrentElement are assigned before this call because the primitives
        // built inside it read them. The nested walk finishes before control returns, so the
        // fields still point at this nozzle while its geometry is built.
        buildModel(gMref, nozzle);

        nozzle.setPosition(dPos);
        nozzle.setOrientation(dOri);
        return nozzle;
      }

      /// <summary>
      /// Reads the head direction HDIR, uses it only to orient any tube found after the branch, and
      /// returns an empty Composite. The branch's members are converted by the breadth-first walk,
      /// which calls the fitting makers.
      /// </summary>
      public IComponent makeBranch(DbElement elem) 
      {
        Composite scur = new Composite();
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.HDIR, mQualifier);
        // The tube goes under mRoot, not under scur.
        makeTubing(elem, dOri);

        return scur;
      }

      /// <summary>
      /// Like makeNozzle, with two CATR hops. It also takes LDIR, which orients the tube that
      /// follows the flange, separately from the flange's own ORI.
      /// </summary>
      public IComponent makeFlange(DbElement elem) 
      {
        Flange flange = new Flange();
        DbElement catRef = elem.GetElement(DbAttributeInstance.CATR);
        mScomponent = catRef.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, flange);
        // Runs after the geometry walk; the tube is added to mRoot and not to the flange.
        makeTubing(elem, dOrif);

        flange.setPosition(dPos);
        flange.setOrientation(dOri);
        return flange;
      }

      /// <summary>
      /// Fittings from here on take a single CATR hop to the catalogue element. Otherwise they
      /// follow makeFlange: catalogue geometry under the fitting, LDIR-oriented tube under mRoot,
      /// then the fitting's own POS and ORI.
      /// </summary>
      public IComponent makeElbow(DbElement elem) 
      {
        Elbow elbow = new Elbow();
        mScomponent = elem.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, elbow);
        makeTubing(elem, dOrif);

        elbow.setPosition(dPos);
        elbow.setOrientation(dOri);
        return elbow;
      }

      /// <summary>
      /// Same sequence as makeElbow.
      /// </summary>
      public IComponent makeValve(DbElement elem) 
      {
        Valve valve = new Valve();

        mScomponent = elem.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, valve);
        makeTubing(elem, dOrif);

        valve.setPosition(dPos);
        valve.setOrientation(dOri);
        return valve;
      }

      /// <summary>
      /// 构建模型
      /// </summary>
      /// <param name="elem"></param>
      /// <returns></returns>
      public IComponent makeTubing(DbElement elem) 
      {
        // Builds a tube from a tube element found by makeTubing(elem, dOri). Orientation is not
        // set here; the caller sets it. Name and type are not set either, since this bypasses
        // makeComponent.
        Tubing tubing = new Tubing();

        // The expression is parsed on every call and evaluated against the tube element in BORE
        // units. Its result is stored as the outside diameter, and LBOR as the nominal bore.
        DbExpression id = DbExpression.Parse("PARAM 2");
        double dNB = elem.GetDouble(DbAttributeInstance.LBOR);
        double dOD = elem.EvaluateDouble(id,DbAttributeUnit.BORE);
        // ITLE supplies the tube length and POS, read through the shared qualifier, its position.
        double dLength = elem.GetDouble(DbAttributeInstance.ITLE);
        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);

        tubing.setNominalBore(dNB);
        tubing.setOutsideDiameter(dOD);
        tubing.setLength(dLength);
        tubing.setPosition(dPos);

        return tubing;
      }

      /// <summary>
      /// 构建模型
      /// </summary>
      /// <param name="elem"></param>
      /// <param name="dOri"></param>
      public void makeTubing(DbElement elem, double[] dOri) 
      {
        // Builds a text query from the item's NAME and resolves it with DbElement.GetElement. The
        // result is checked with IsValid before use, so items with no matching tube add nothing.
        string ileave = "ileave tube of " + elem.GetString(DbAttributeInstance.NAME);
        DbElement leaveTube = DbElement.GetElement(ileave);

        if (leaveTube.IsValid)
        {
          IComponent tubing = makeTubing(leaveTube);
          // The direction comes from the caller: HDIR for a branch, LDIR for nozzles' siblings
          // among the fittings.
          tubing.setOrientation(dOri);
          // Tubes are collected flat under the top-level Composite, so their placement depends on
          // the qualified POS rather than on the tree.
          mRoot.addChild(tubing);
        }
      }

      /// <summary>
      /// Same sequence as makeElbow.
      /// </summary>
      public IComponent makeTee(DbElement elem) 
      {
        Tee tee = new Tee();

        mScomponent = elem.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, tee);
        makeTubing(elem, dOrif);

        tee.setPosition(dPos);
        tee.setOrientation(dOri);
        return tee;
      }

      /// <summary>
      /// Same sequence as makeElbow.
      /// </summary>
      public IComponent makeReducer(DbElement elem) 
      {
        Reducer reducer = new Reducer();
        mScomponent = elem.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, reducer);
        makeTubing(elem, dOrif);

        reducer.setPosition(dPos);
        reducer.setOrientation(dOri);
        return reducer;
      }

      /// <summary>
      /// Same sequence as makeElbow.
      /// </summary>
      public IComponent makeWeld(DbElement elem) 
      {
        Weld weld = new Weld();

        mScomponent = elem.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, weld);
        makeTubing(elem, dOrif);

        weld.setPosition(dPos);
        weld.setOrientation(dOri);
        return weld;
      }

      /// <summary>
      /// Same sequence as makeElbow.
      /// </summary>
      public IComponent makeCap(DbElement elem) 
      {
        Cap cap = new Cap();
        mScomponent = elem.GetElement(DbAttributeInstance.CATR);
        mCurrentElement = elem;
        DbElement gMref = mScomponent.GetElement(DbAttributeInstance.GMRE);

        double[] dPos = elem.GetDoubleArray(DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray(DbAttributeInstance.ORI, mQualifier);
        double[] dOrif = elem.GetDoubleArray(DbAttributeInstance.LDIR, mQualifier);

        buildModel(gMref, cap);
        makeTubing(elem, dOrif);

        cap.setPosition(dPos);
        cap.setOrientation(dOri);
        return cap;
      }

      public IComponent makeSection(DbElement elem) 
      {
        // Returns an empty Section; no attributes of the element are read.
        Section section = new Section();

        return section;
      }

      public IComponent makeSpVertex(DbElement elem) 
      {
        // Catalogue vertex: every value is read as a string and turned into a number by
        // CategoryUtilities, which is given the current catalogue and design elements. It depends
        // on mScomponent and mCurrentElement being set by an enclosing piping maker.
        SpVertex spvertex = new SpVertex();
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        double px = CatU.EvalDouble(elem.GetAsString(DbAttributeInstance.PX)); 
        double py = CatU.EvalDouble(elem.GetAsString(DbAttributeInstance.PY)); 

        double pr = CatU.EvalDouble(elem.GetAsString(DbAttributeInstance.PRAD));
        double dx = CatU.EvalDouble(elem.GetAsString(DbAttributeInstance.DX));
        double dy = CatU.EvalDouble(elem.GetAsString(DbAttributeInstance.DY));
        double dr = CatU.EvalDouble(elem.GetAsString(DbAttributeInstance.DRAD));

        spvertex.setPx(px);
        spvertex.setPy(py);
        spvertex.setPradius(pr);
        spvertex.setDx(dx);
        spvertex.setDy(dy);
        spvertex.setDradius(dr);

        return spvertex;
      }

      public IComponent makeBox(DbElement elem)
      {
        // Box with XLEN, YLEN and ZLEN mapped to length, width and height, placed by qualified POS
        // and ORI.
        Box box = new Box();
        double length = elem.GetDouble(DbAttributeInstance.XLEN);
        double width = elem.GetDouble(DbAttributeInstance.YLEN);
        double height = elem.GetDouble(DbAttributeInstance.ZLEN);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        box.setLength(length);
        box.setWidth(width);
        box.setHeight(height);
        box.setPosition(dPos);
        box.setOrientation(dOri);
        return box;
      }

      public IComponent makeNegativeBox(DbElement elem)
      {
        // Same attribute mapping as makeBox, stored in a NegativeBox.
        NegativeBox box = new NegativeBox();
        double length = elem.GetDouble(DbAttributeInstance.XLEN);
        double width = elem.GetDouble(DbAttributeInstance.YLEN);
        double height = elem.GetDouble(DbAttributeInstance.ZLEN);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        box.setLength(length);
        box.setWidth(width);
        box.setHeight(height);
        box.setPosition(dPos);
        box.setOrientation(dOri);
        return box;
      }

      public IComponent makeCylinder(DbElement elem)
      {
        Cylinder cylinder = new Cylinder();
        double height = elem.GetDouble(DbAttributeInstance.HEIG); 
        // DIAM is halved because the component takes a radius; for example DIAM 100 gives radius
        // 50.
        double radius = elem.GetDouble(DbAttributeInstance.DIAM) / 2.0; 
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        cylinder.setHeight(height);
        cylinder.setRadius(radius);
        cylinder.setPosition(dPos);
        cylinder.setOrientation(dOri);
        return cylinder;
      }

      public IComponent makeNegativeCylinder(DbElement elem)
      {
        // Same mapping as makeCylinder, including the halving of DIAM, stored in a
        // NegativeCylinder.
        NegativeCylinder cylinder = new NegativeCylinder();
        double height = elem.GetDouble(DbAttributeInstance.HEIG); 
        double radius = elem.GetDouble(DbAttributeInstance.DIAM) / 2.0; 
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        cylinder.setHeight(height);
        cylinder.setRadius(radius);
        cylinder.setPosition(dPos);
        cylinder.setOrientation(dOri);
        return cylinder;
      }

      public IComponent makeSbox(DbElement elem)
      {
        // Catalogue box: sizes and offsets are expressions evaluated against the fitting recorded
        // in mScomponent and mCurrentElement. No POS or ORI is read; PX, PY and PZ give its place.
        Sbox sbox = new Sbox();
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        // GetAsString returns the attribute as text, so an expression string can be handed to
        // EvalDouble instead of a fixed number.
        double pxle = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PXLE) ); 
        double pyle = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PYLE) ); 
        double pzle = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PZLE) ); 

        double px = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PX) ); 
        double py = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PY) ); 
        double pz = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PZ) ); 
       
        sbox.setLength(pxle);
        sbox.setWidth(pyle);
        sbox.setHeight(pzle);
        sbox.setX(px);
        sbox.setY(py);
        sbox.setZ(pz);

        return sbox;
      }

      public IComponent makeScylinder(DbElement elem)
      {
        // Catalogue cylinder built from evaluated expressions, with no POS or ORI read.
        Scylinder scylinder = new Scylinder();
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        double phei = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PHEI) );
        double pdis = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PDIS) ); 
        // PDIA is stored as a diameter without halving, unlike DIAM in makeCylinder.
        double pdia = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PDIA) ); 

        AxisDirection paxi;
        // The axis is evaluated to an AxisDirection instead of a number, and stored along with the
        // offset distance PDIS.
        paxi = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PAXI));

        scylinder.setAxis(paxi);
        scylinder.setDistance(pdis);
        scylinder.setHeight(phei);
        scylinder.setDiameter(pdia);

        return scylinder;
      }

      public IComponent makeLcylinder(DbElement elem)
      {
        // Catalogue cylinder bounded by two distances along the evaluated PAXI axis: PBDI for the
        // bottom and PTDI for the top, plus diameter PDIA.
        Lcylinder lcylinder = new Lcylinder();
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        double pbdi = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PBDI) );
        double ptdi = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PTDI) ); 
        double pdia = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PDIA) ); 

        AxisDirection paxi;
        paxi = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PAXI));

        lcylinder.setAxis(paxi);
        lcylinder.setBottomDistance(pbdi);
        lcylinder.setTopDistance(ptdi);
        lcylinder.setDiameter(pdia);
        return lcylinder;
      }

      public IComponent makeSctorus(DbElement elem)
      {
        // Catalogue torus described by two evaluated axes, PAAX and PBAX, and a diameter PDIA; no
        // angle or radii are read here.
        Sctorus sctorus = new Sctorus();
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        AxisDirection paax = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PAAX));
        AxisDirection pbax = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PBAX));
        double pdia = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PDIA) ); 

        sctorus.setAxisA(paax);
        sctorus.setAxisB(pbax);
        sctorus.setDiameter(pdia);
        return sctorus;
      }

      public IComponent makeSdish(DbElement elem)
      {
        // Catalogue dish: diameter, height, radius and distance are evaluated as numbers and PAXI
        // as an axis, all from the current fitting's catalogue context.
        Sdish sdish = new Sdish();
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        double pdia = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PDIA) ); 
        double phei = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PHEI) ); 
        double prad = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PRAD) ); 
        double pdis = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PDIS) ); 

        AxisDirection paxi;
        paxi = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PAXI));

        sdish.setAxis(paxi);
        sdish.setDiameter(pdia);
        sdish.setHeight(phei);
        sdish.setRadius(prad);
        sdish.setDistance(pdis);
    
        return sdish;
      }

      public IComponent makeCone(DbElement elem)
      {
        Cone cone = new Cone();
        // DTOP and DBOT are halved and passed as radii despite the local names; for example DTOP
        // 200 and DBOT 300 give a top radius of 100 and a bottom radius of 150.
        double diam1 = elem.GetDouble(DbAttributeInstance.DTOP) / 2.0;
        double diam2 = elem.GetDouble(DbAttributeInstance.DBOT) / 2.0;
        double height = elem.GetDouble(DbAttributeInstance.HEIG);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        cone.setBottomRadius(diam2);
        cone.setTopRadius(diam1);
        cone.setHeight(height);
        cone.setPosition(dPos);
        cone.setOrientation(dOri);

        return cone;
      }

      public IComponent makeDish(DbElement elem)
      {
        // Unlike makeCylinder, DIAM is passed as a diameter without halving. RADI goes to the
        // radius and HEIG to the height.
        Dish dish = new Dish();
        double diam = elem.GetDouble(DbAttributeInstance.DIAM);
        double radi = elem.GetDouble(DbAttributeInstance.RADI);
        double height = elem.GetDouble(DbAttributeInstance.HEIG);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        dish.setDiameter(diam);
        dish.setHeight(height);
        dish.setRadius(radi);
        dish.setPosition(dPos);
        dish.setOrientation(dOri);
        return dish;
      }

      public IComponent makeCircularTorus(DbElement elem)
      {
        // Torus from inside radius RINS, outside radius ROUT and sweep ANGL, all read as stored
        // values, placed by POS and ORI.
        CircularTorus ctorus = new CircularTorus();
        double rins = elem.GetDouble(DbAttributeInstance.RINS);
        double rout = elem.GetDouble(DbAttributeInstance.ROUT);
        double angl = elem.GetDouble(DbAttributeInstance.ANGL);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        ctorus.setPosition(dPos);
        ctorus.setOrientation(dOri);
        ctorus.setInsideRadius(rins);
        ctorus.setOutsideRadius(rout);
        ctorus.setAngle(angl);

        return ctorus;
      }

      public IComponent makePyramid(DbElement elem)
      {
        // Pyramid sizes are read directly as numbers: top and bottom extents in x and y, height,
        // and x and y offsets, placed by POS and ORI.
        Pyramid pyramid = new Pyramid();
        double height= elem.GetDouble(DbAttributeInstance.HEIG);
        double xtop= elem.GetDouble(DbAttributeInstance.XTOP);
        double ytop= elem.GetDouble(DbAttributeInstance.YTOP);
        double xbot= elem.GetDouble(DbAttributeInstance.XBOT);
        double ybot= elem.GetDouble(DbAttributeInstance.YBOT);
        double xoff= elem.GetDouble(DbAttributeInstance.XOFF);
        double yoff= elem.GetDouble(DbAttributeInstance.YOFF);

        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        pyramid.setPosition(dPos);
        pyramid.setOrientation(dOri);
        pyramid.setHeight(height);
        pyramid.setXTop(xtop);
        pyramid.setYTop(ytop);
        pyramid.setXBottom(xbot);
        pyramid.setYBottom(ybot);
        pyramid.setXOffset(xoff);
        pyramid.setYOffset(yoff);

        return pyramid;
      }

      public IComponent makeExtrusion(DbElement elem)
      {
        // Only height, position and orientation are read. The profile's LOOP and VERT members
        // become children of this component through the breadth-first walk.
        Extrusion extrusion = new Extrusion ();
        double height = elem.GetDouble(DbAttributeInstance.HEIG);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);
        extrusion.setPosition(dPos);
        extrusion.setOrientation(dOri);
        extrusion.setHeight(height);
        return extrusion;
      }

      public IComponent makeRevolution(DbElement elem)
      {
        // Only the sweep angle, position and orientation are read; the profile comes from the
        // element's members via the walk.
        Revolution revolution = new Revolution();
        double angle = elem.GetDouble(DbAttributeInstance.ANGL);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);
        double[] dOri = elem.GetDoubleArray (DbAttributeInstance.ORI, mQualifier);

        revolution.setAngle(angle);
        revolution.setPosition(dPos);
        revolution.setOrientation(dOri);
        return revolution;
      }

      public IComponent makeLoop(DbElement elem)
      {
        // Returns an empty Loop; its VERT members are attached to it by the breadth-first walk.
        Loop loop = new Loop();
        return loop;
      }

      public IComponent makeVertex(DbElement elem)
      {
        Vertex vertex = new Vertex();
        // A vertex stores its qualified position and its fillet radius FRAD.
        double radius = elem.GetDouble(DbAttributeInstance.FRAD);
        double[] dPos = elem.GetDoubleArray (DbAttributeInstance.POS, mQualifier);

        vertex.setPosition(dPos);
        vertex.setFilletRadius(radius);

        return vertex;
      }

      public IComponent makeLsnout(DbElement elem)
      {
        // Catalogue snout: two evaluated axes, PTDI and PBDI as top and bottom distances, PTDM and
        // PBDM as top and bottom diameters, and offset POFF, all in the context of mScomponent and
        // mCurrentElement.
        Lsnout lsnout = new Lsnout ();
        
        CategoryUtilities CatU = new CategoryUtilities();
        CatU.setComponent(mScomponent);
        CatU.setModelElement(mCurrentElement);

        AxisDirection paax = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PAAX));
        AxisDirection pbax = CatU.EvalAxisDirection ( elem.GetAsString(DbAttributeInstance.PBAX));
        double ptdi = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PTDI) ); 
        double pbdi = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PBDI) ); 
        double ptdm = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PTDM) ); 
        double pbdm = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.PBDM) ); 
        double poff = CatU.EvalDouble ( elem.GetAsString(DbAttributeInstance.POFF) ); 

        lsnout.setAxisA(paax);
        lsnout.setAxisB(pbax);
        lsnout.setTopDistance(ptdi);
        lsnout.setBottomDistance(pbdi);
        lsnout.setTopDiameter(ptdm);
        lsnout.setBottomDiameter(pbdm);
        lsnout.setOffset(poff);
        return lsnout;
      }

      public IComponent makeNull(DbElement elem)
      {
        // Fallback for unknown types: an empty Composite that makeComponent then names and types.
        Composite comp = new Composite();
        return comp;
      }
   }
}
