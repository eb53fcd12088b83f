/*
 * Makes SDKEventHandle usable from Lua scripts through xLua. __Register fills two tables for a Lua
 * state: an object table that Lua indexes on an SDKEventHandle value (38 methods plus getters and
 * setters for three delegate fields), and a class table holding the constructor, the Type object
 * and a static instance getter. Each exposed member is a static function taking only the Lua state
 * pointer. It looks up the ObjectTranslator for that state, reads self from stack slot 1 where it
 * has one and an argument from slot 2, forwards to the C# member, and returns how many values it
 * left on the Lua stack. Exceptions caught in the try blocks become Lua errors, and __Register
 * must run for a state before Lua code uses these members.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;


namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Keeps no fields of its own. All data lives on the SDKEventHandle objects being forwarded to,
    /// and each callback fetches the translator again from the state pointer, because static
    /// callbacks receive nothing else.
    /// </summary>
    public class SDKEventHandleWrap 
    {
        /// <summary>
        /// Registration has two halves, each opened with Begin and closed with End in that order:
        /// the object half (members reached through an SDKEventHandle value) and the class half
        /// (members reached through the type). A RegisterFunc or RegisterObject call lands in
        /// whichever table is open at that moment, so moving a call across an End line moves the
        /// member to the other table or out of both.
        /// </summary>
        public static void __Register(System.IntPtr L)
        {
            // The pool maps the raw Lua state pointer to the translator that owns the userdata
            // handles for that state. Every wrapper below repeats this lookup for the same reason.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(SDKEventHandle);
			// The trailing numbers size the tables before they are filled: 0 metamethods, 38
			// methods, 3 getters and 3 setters, matching the RegisterFunc calls that follow one
			// for one. When a member is added or removed below, keep these counts in step.
			Utils.BeginObjectRegister(type, L, translator, 0, 38, 3, 3, -1);
			
			
            
			// The quoted string is the key Lua code uses, as in handle:onLogin(). Each key here
			// matches its C# method name exactly, odd spellings included, so renaming a C# method
			// means changing both this string and the call inside the wrapper.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onLogin", _m_onLogin);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onLogout", _m_onLogout);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onWeiboShare", _m_onWeiboShare);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onWxShare", _m_onWxShare);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onWxShareFriendCircle", _m_onWxShareFriendCircle);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onPay", _m_onPay);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onCreatRole", _m_onCreatRole);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onEnterGame", _m_onEnterGame);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onUpdateRoleInfo", _m_onUpdateRoleInfo);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onNext", _m_onNext);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onExit", _m_onExit);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onExitCancel", _m_onExitCancel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onExitConfirm", _m_onExitConfirm);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onShowToolbar", _m_onShowToolbar);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onHideToolbar", _m_onHideToolbar);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onEnterUserCenter", _m_onEnterUserCenter);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onEnterBBS", _m_onEnterBBS);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onEnterCustomer", _m_onEnterCustomer);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onUserId", _m_onUserId);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onChannelType", _m_onChannelType);
			// onFuctionSupport and onGetConfigValue are the only two methods that read a plain Lua
			// value (an integer and a string) as their argument. The others read either no
			// argument or an object converted by the translator.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onFuctionSupport", _m_onFuctionSupport);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onGetConfigValue", _m_onGetConfigValue);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onOk", _m_onOk);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onPauseGame", _m_onPauseGame);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onResumeGame", _m_onResumeGame);
			// In the block from here through onShareFiled, eight methods read a second argument
			// and convert it to a quicksdk object: onInitFailed, onLoginSuccess,
			// onSwitchAccountSuccess, onLoginFailed, onPaySuccess, onPayCancel, onPayFailed and
			// onShareFiled. The remaining five take nothing beyond self.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onInitSuccess", _m_onInitSuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onInitFailed", _m_onInitFailed);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onLoginSuccess", _m_onLoginSuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onSwitchAccountSuccess", _m_onSwitchAccountSuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onLoginFailed", _m_onLoginFailed);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onLogoutSuccess", _m_onLogoutSuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onPaySuccess", _m_onPaySuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onPayCancel", _m_onPayCancel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onPayFailed", _m_onPayFailed);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onExitSuccess", _m_onExitSuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onShareSuccess", _m_onShareSuccess);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onShareCancel", _m_onShareCancel);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "onShareFiled", _m_onShareFiled);
			
			
			// Only these three delegate fields can be reached as properties from Lua. Reading
			// handle.m_onLoginFailed runs the getter, and assigning to it runs the setter
			// registered below under the same name. Any other field of SDKEventHandle stays out of
			// reach from Lua unless it is registered here and the counts above are raised.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_onInitSuccess", _g_get_m_onInitSuccess);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_onLoginSuccess", _g_get_m_onLoginSuccess);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "m_onLoginFailed", _g_get_m_onLoginFailed);
            
			// Setters go into their own table under the same keys as the getters, so one name both
			// reads and writes the field. A getter registered without a matching setter here would
			// make that field read-only from Lua.
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_onInitSuccess", _s_set_m_onInitSuccess);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_onLoginSuccess", _s_set_m_onLoginSuccess);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "m_onLoginFailed", _s_set_m_onLoginFailed);
            
			// The null arguments attach no custom index or newindex handlers, no array handlers
			// and no base type to the object table. Lookups from Lua therefore rely only on the
			// names registered above.
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

		    // __CreateInstance becomes the function Lua runs when it calls the class table itself.
		    // The counts 1, 1 and 0 size the class fields, static getters and static setters, and
		    // they match UnderlyingSystemType, instance and the absence of any static setter.
		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 1, 0);
			// Stores the System.Type as a plain class field, so Lua can pass
			// SDKEventHandle.UnderlyingSystemType wherever a C# Type is expected.
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(SDKEventHandle));
			
			// instance has a static getter and no static setter, so Lua can read
			// SDKEventHandle.instance, but an assignment to it from Lua does not reach the C#
			// field.
			Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "instance", _g_get_instance);
            
			
			// Closes the class half. From here on, both tables are complete for this Lua state.
			Utils.EndClassRegister(type, L, translator);
        }
        
        /// <summary>
        /// The attribute marks the static method as a callback that native Lua code may call
        /// through a function pointer. Ahead-of-time compiled builds need this, and every wrapper
        /// in this file carries it for that reason.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CreateInstance(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            try {
                // When Lua calls the class table, the table itself arrives as the first argument,
                // so a stack top of 1 means the caller passed nothing. For example,
                // SDKEventHandle() gives top 1 and yields a new object, while SDKEventHandle(5)
                // gives top 2, skips this branch and ends in the invalid-arguments error below.
                if(XLua.LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    
                    // Only the parameterless constructor is reachable from Lua; there is no
                    // overload selection by argument type.
                    SDKEventHandle gen_ret = new SDKEventHandle();
                    // Push wraps the new C# object as userdata owned by this translator. Returning
                    // 1 tells Lua that exactly one value, that object, is the result of the call.
                    translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                // luaL_error raises a Lua error and does not return normally; its int is returned
                // only to satisfy the callback signature. The message is "c# exception:" followed
                // by Exception.ToString(), so it carries the exception type, message and stack
                // trace.
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached for any argument count other than zero user arguments, so extra arguments
            // cause an error rather than being ignored.
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to SDKEventHandle constructor!");
            
        }
        
		
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onLogin(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // Slot 1 holds self because a Lua colon call passes the object first: handle:onLogin()
            // places handle at slot 1 with nothing after it. The cast expects that slot to hold an
            // SDKEventHandle.
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Nothing from this call is pushed onto the Lua stack.
                gen_to_be_invoked.onLogin(  );
                
                
                
                // Returning 0 means the Lua call yields no values, so local x = handle:onLogin()
                // leaves x as nil.
                return 0;
            } catch (System.Exception gen_e) {
                // An exception thrown inside onLogin surfaces in Lua as an error. Lua code that
                // must keep running afterwards should make the call through pcall.
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onLogout(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // Only slot 1 is read, so extra Lua arguments are left on the stack unused:
            // handle:onLogout(1, 2) behaves the same as handle:onLogout().
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                gen_to_be_invoked.onLogout(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onWeiboShare(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // The call is synchronous. Lua gets control back only after onWeiboShare returns,
                // so any long work inside it holds up the calling Lua code.
                gen_to_be_invoked.onWeiboShare(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onWxShare(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // No share content is read from Lua here. The wrapper passes only self, so
                // whatever onWxShare uses must already be held by the object.
                gen_to_be_invoked.onWxShare(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onWxShareFriendCircle(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This is a separate entry point from onWxShare, with its own key in the method
                // table. Both forward with no arguments.
                gen_to_be_invoked.onWxShareFriendCircle(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onPay(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // No order or price data is read from Lua. handle:onPay(order) forwards to onPay()
                // and ignores order.
                gen_to_be_invoked.onPay(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onCreatRole(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // The Lua key keeps the spelling onCreatRole, so Lua code must use exactly that
                // name. A differently spelled call finds no entry in the method table.
                gen_to_be_invoked.onCreatRole(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onEnterGame(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards with no arguments, like the other role and game notifications in
                // this file.
                gen_to_be_invoked.onEnterGame(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onUpdateRoleInfo(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Role details are not passed through this wrapper. Only self is read, so any data
                // onUpdateRoleInfo needs must come from state already on the object.
                gen_to_be_invoked.onUpdateRoleInfo(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onNext(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Another argument-free forward, with the same stack use: self in slot 1 and no
                // results pushed.
                gen_to_be_invoked.onNext(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onExit(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // The wrapper itself enforces no order among onExit, onExitCancel and
                // onExitConfirm. Lua may call any of them at any time, and each simply forwards.
                gen_to_be_invoked.onExit(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onExitCancel(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards the exit-cancel notification with no arguments. Like every wrapper
                // here, it keeps no state between calls.
                gen_to_be_invoked.onExitCancel(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onExitConfirm(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards the exit-confirm notification. Whatever it triggers, Lua receives
                // no value back and only learns of failure through an error.
                gen_to_be_invoked.onExitConfirm(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onShowToolbar(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // The show and hide toolbar wrappers keep no flag of their own. Calling
                // onShowToolbar twice forwards twice.
                gen_to_be_invoked.onShowToolbar(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onHideToolbar(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This is the counterpart of onShowToolbar. Nothing here checks whether the
                // toolbar was shown first.
                gen_to_be_invoked.onHideToolbar(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onEnterUserCenter(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards with no arguments. Any return value of onEnterUserCenter is not
                // passed on to Lua.
                gen_to_be_invoked.onEnterUserCenter(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onEnterBBS(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Same stack use as the other argument-free methods: one input slot and zero
                // results.
                gen_to_be_invoked.onEnterBBS(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onEnterCustomer(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This is an argument-free forward. Exceptions from onEnterCustomer become Lua
                // errors through the catch below.
                gen_to_be_invoked.onEnterCustomer(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onUserId(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Despite the name, nothing is handed back to Lua. The wrapper returns 0, so local
                // id = handle:onUserId() leaves id as nil.
                gen_to_be_invoked.onUserId(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onChannelType(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // onChannelType likewise pushes no value, so a channel type cannot be read through
                // this call's result.
                gen_to_be_invoked.onChannelType(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onFuctionSupport(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Slot 2 is read as an integer, so handle:onFuctionSupport(3) passes 3 on as
                // functionKey.
                int _functionKey = LuaAPI.xlua_tointeger(L, 2);
                
                gen_to_be_invoked.onFuctionSupport( _functionKey );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onGetConfigValue(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Despite its name, _result is the string argument read from slot 2 and passed
                // into the method, not a value returned to Lua. For example,
                // handle:onGetConfigValue("key") passes "key".
                string _result = LuaAPI.lua_tostring(L, 2);
                
                gen_to_be_invoked.onGetConfigValue( _result );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onOk(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards with no arguments and returns no values.
                gen_to_be_invoked.onOk(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onPauseGame(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // The pause and resume wrappers are independent entry points. Nothing here pairs
                // them or counts nested pauses.
                gen_to_be_invoked.onPauseGame(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onResumeGame(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards the resume notification. onResumeGame receives no arguments from
                // Lua.
                gen_to_be_invoked.onResumeGame(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onInitSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Lua sees both this method and the m_onInitSuccess field. Calling
                // handle:onInitSuccess() runs the C# method, while assigning
                // handle.m_onInitSuccess only replaces the stored delegate.
                gen_to_be_invoked.onInitSuccess(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onInitFailed(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // The translator converts slot 2 to quicksdk.ErrorMsg. If the converted value
                    // is of another type, the cast throws inside the try, and the catch turns that
                    // into a Lua error.
                    global::quicksdk.ErrorMsg _errMsg = (global::quicksdk.ErrorMsg)translator.GetObject(L, 2, typeof(global::quicksdk.ErrorMsg));
                    gen_to_be_invoked.onInitFailed( _errMsg );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onLoginSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // UserInfo is taken from slot 2 through the translator. onSwitchAccountSuccess
                    // reads the same type, so the same UserInfo value from Lua can be passed to
                    // either method.
                    global::quicksdk.UserInfo _userInfo = (global::quicksdk.UserInfo)translator.GetObject(L, 2, typeof(global::quicksdk.UserInfo));
                    gen_to_be_invoked.onLoginSuccess( _userInfo );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onSwitchAccountSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // This has the same argument shape as onLoginSuccess: self in slot 1 and a
                    // UserInfo in slot 2.
                    global::quicksdk.UserInfo _userInfo = (global::quicksdk.UserInfo)translator.GetObject(L, 2, typeof(global::quicksdk.UserInfo));
                    gen_to_be_invoked.onSwitchAccountSuccess( _userInfo );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onLoginFailed(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // This method takes ErrorMsg as its argument, which matches the parameter type
                    // of the m_onLoginFailed delegate registered below.
                    global::quicksdk.ErrorMsg _errMsg = (global::quicksdk.ErrorMsg)translator.GetObject(L, 2, typeof(global::quicksdk.ErrorMsg));
                    gen_to_be_invoked.onLoginFailed( _errMsg );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onLogoutSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards with no arguments, unlike the login outcome methods that carry a
                // UserInfo or an ErrorMsg.
                gen_to_be_invoked.onLogoutSuccess(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onPaySuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // All three payment outcomes (success, cancel and failure) take a PayResult
                    // from slot 2. Lua code builds or passes the same object type for each.
                    global::quicksdk.PayResult _payResult = (global::quicksdk.PayResult)translator.GetObject(L, 2, typeof(global::quicksdk.PayResult));
                    gen_to_be_invoked.onPaySuccess( _payResult );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onPayCancel(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // The parameter is named _msg here, but the type is still PayResult, the same
                    // conversion as onPaySuccess.
                    global::quicksdk.PayResult _msg = (global::quicksdk.PayResult)translator.GetObject(L, 2, typeof(global::quicksdk.PayResult));
                    gen_to_be_invoked.onPayCancel( _msg );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onPayFailed(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // The payment failure path converts slot 2 to PayResult, not ErrorMsg.
                    global::quicksdk.PayResult _msg = (global::quicksdk.PayResult)translator.GetObject(L, 2, typeof(global::quicksdk.PayResult));
                    gen_to_be_invoked.onPayFailed( _msg );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onExitSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This forwards with no arguments and yields no values to Lua.
                gen_to_be_invoked.onExitSuccess(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onShareSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // Share success and share cancel carry no argument. Only the failure case below
                // reads an object.
                gen_to_be_invoked.onShareSuccess(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onShareCancel(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                // This is an argument-free forward with zero results.
                gen_to_be_invoked.onShareCancel(  );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_onShareFiled(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
            try {
                
                    // Share failure takes an ErrorMsg, the same as the init and login failure
                    // methods. The Lua key keeps the spelling onShareFiled.
                    global::quicksdk.ErrorMsg _errMsg = (global::quicksdk.ErrorMsg)translator.GetObject(L, 2, typeof(global::quicksdk.ErrorMsg));
                    gen_to_be_invoked.onShareFiled( _errMsg );
                    
                    
                    
                    return 0;
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
        
		
        
        
        
        /// <summary>
        /// A static getter has no self, so nothing is read from slot 1.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_instance(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                // The static field is read at each access. A Lua variable that saved an earlier
                // result keeps that earlier object if instance is later replaced.
                translator.Push(L, SDKEventHandle.instance);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Returning 1 makes SDKEventHandle.instance evaluate to the single value just pushed.
            return 1;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_m_onInitSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                // In the getters and setters, the self lookup sits inside the try. Any exception
                // while fetching self is turned into a Lua error as well.
                SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
                // This pushes the delegate currently stored in the field, so reading it right
                // after a Lua assignment gives back the converted handler.
                translator.Push(L, gen_to_be_invoked.m_onInitSuccess);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_m_onLoginSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
                // This is read at access time like the other getters, with one result pushed.
                translator.Push(L, gen_to_be_invoked.m_onLoginSuccess);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_m_onLoginFailed(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
                // This field holds an Action<ErrorMsg>, unlike the two plain Action fields.
                translator.Push(L, gen_to_be_invoked.m_onLoginFailed);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_m_onInitSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
                // GetDelegate converts the Lua value in slot 2 to a System.Action. Plain
                // assignment replaces any handler already stored, so handle.m_onInitSuccess = f
                // discards the previous handler rather than adding f to it.
                gen_to_be_invoked.m_onInitSuccess = translator.GetDelegate<System.Action>(L, 2);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Setters return 0 because an assignment in Lua expects no results.
            return 0;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_m_onLoginSuccess(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
                // The field type is a parameterless Action, so a Lua function assigned here is
                // called with no arguments when the delegate runs.
                gen_to_be_invoked.m_onLoginSuccess = translator.GetDelegate<System.Action>(L, 2);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_m_onLoginFailed(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                SDKEventHandle gen_to_be_invoked = (SDKEventHandle)translator.FastGetCSObj(L, 1);
                // Because the delegate type is Action<quicksdk.ErrorMsg>, a Lua function assigned
                // here, such as function(err) ... end, receives the ErrorMsg as its one argument
                // when C# invokes the delegate.
                gen_to_be_invoked.m_onLoginFailed = translator.GetDelegate<System.Action<quicksdk.ErrorMsg>>(L, 2);
            } catch (System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Zero results, as with the other setters.
            return 0;
        }
        
	}
}
