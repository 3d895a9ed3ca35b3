namespace ProgramRelayFBD.Properties {
    public partial class Resources {
        
        public static string String138 {
            get {
                return ResourceManager.GetString("String138", resourceCulture);
            }
        }
        
        public static string String139 {
            get {
                return ResourceManager.GetString("String139", resourceCulture);
            }
        }
        
        public static string String14 {
            get {
                return ResourceManager.GetString("String14", resourceCulture);
            }
        }
        
        public static string String140 {
            get {
                return ResourceManager.GetString("String140", resourceCulture);
            }
        }
        
        public static string String141 {
            get {
                return ResourceManager.GetString("String141", resourceCulture);
            }
        }
        
        public static string String142 {
            get {
                return ResourceManager.GetString("String142", resourceCulture);
            }
        }
        
        public static string String143 {
            get {
                return ResourceManager.GetString("String143", resourceCulture);
            }
        }
        
        public static string String144 {
            get {
                return ResourceManager.GetString("String144", resourceCulture);
            }
        }
        
        public static string String145 {
            get {
                return ResourceManager.GetString("String145", resourceCulture);
            }
        }
        
        public static string String146 {
            get {
                return ResourceManager.GetString("String146", resourceCulture);
            }
        }
        
        public static string String147 {
            get {
                return ResourceManager.GetString("String147", resourceCulture);
            }
        }
        
        public static string String148 {
            get {
                return ResourceManager.GetString("String148", resourceCulture);
            }
        }
        
        public static string String15 {
            get {
                return ResourceManager.GetString("String15", resourceCulture);
            }
        }
        
        public static string String150 {
            get {
                return ResourceManager.GetString("String150", resourceCulture);
            }
        }
        
        public static string String151 {
            get {
                return ResourceManager.GetString("String151", resourceCulture);
            }
        }
        
        public static string String153 {
            get {
                return ResourceManager.GetString("String153", resourceCulture);
            }
        }
        
        public static string String154 {
            get {
                return ResourceManager.GetString("String154", resourceCulture);
            }
        }
        
        public static string String155 {
            get {
                return ResourceManager.GetString("String155", resourceCulture);
            }
        }
        
        public static string String156 {
            get {
                return ResourceManager.GetString("String156", resourceCulture);
            }
        }
        
        public static string String157 {
            get {
                return ResourceManager.GetString("String157", resourceCulture);
            }
        }
        
        public static string String158 {
            get {
                return ResourceManager.GetString("String158", resourceCulture);
            }
        }
        
        public static string String159 {
            get {
                return ResourceManager.GetString("String159", resourceCulture);
            }
        }
        
        public static string String16 {
            get {
                return ResourceManager.GetString("String16", resourceCulture);
            }
        }
        
        public static string String160 {
            get {
                return ResourceManager.GetString("String160", resourceCulture);
            }
        }
        
        public static string String161 {
            get {
                return ResourceManager.GetString("String161", resourceCulture);
            }
        }
        
        public static string String162 {
            get {
                return ResourceManager.GetString("String162", resourceCulture);
            }
        }
        
        public static string String163 {
            get {
                return ResourceManager.GetString("String163", resourceCulture);
            }
        }
        
        public static string String164 {
            get {
                return ResourceManager.GetString("String164", resourceCulture);
            }
        }
        
        public static string String165 {
            get {
                return ResourceManager.GetString("String165", resourceCulture);
            }
        }
        
        public static string String166 {
            get {
                return ResourceManager.GetString("String166", resourceCulture);
            }
        }
        
        public static string String167 {
            get {
                return ResourceManager.GetString("String167", resourceCulture);
            }
        }
        
        public static string String168 {
            get {
                return ResourceManager.GetString("String168", resourceCulture);
            }
        }
        
        public static string String17 {
            get {
                return ResourceManager.GetString("String17", resourceCulture);
            }
        }
        
        public static string String170 {
            get {
                return ResourceManager.GetString("String170", resourceCulture);
            }
        }
        
        public static string String171 {
            get {
                return ResourceManager.GetString("String171", resourceCulture);
            }
        }
        
        public static string String172 {
            get {
                return ResourceManager.GetString("String172", resourceCulture);
            }
        }
        
        public static string String173 {
            get {
                return ResourceManager.GetString("String173", resourceCulture);
            }
        }
        
        public static string String174 {
            get {
                return ResourceManager.GetString("String174", resourceCulture);
            }
        }
        
        public static string String175 {
            get {
                return ResourceManager.GetString("String175", resourceCulture);
            }
        }
        
        public static string String177 {
            get {
                return ResourceManager.GetString("String177", resourceCulture);
            }
        }
        
        public static string String178 {
            get {
                return ResourceManager.GetString("String178", resourceCulture);
            }
        }
        
        public static string String179 {
            get {
                return ResourceManager.GetString("String179", resourceCulture);
            }
        }
        
        public static string String18 {
            get {
                return ResourceManager.GetString("String18", resourceCulture);
            }
        }
        
        public static string String180 {
            get {
                return ResourceManager.GetString("String180", resourceCulture);
            }
        }
        
        public static string String181 {
            get {
                return ResourceManager.GetString("String181", resourceCulture);
            }
        }
        
        public static string String182 {
            get {
                return ResourceManager.GetString("String182", resourceCulture);
            }
        }
        
        public static string String183 {
            get {
                return ResourceManager.GetString("String183", resourceCulture);
            }
        }
        
        public static string String184 {
            get {
                return ResourceManager.GetString("String184", resourceCulture);
            }
        }
        
        public static string String185 {
            get {
                return ResourceManager.GetString("String185", resourceCulture);
            }
        }
        
        public static string String186 {
            get {
                return ResourceManager.GetString("String186", resourceCulture);
            }
        }
        
        public static string String187 {
            get {
                return ResourceManager.GetString("String187", resourceCulture);
            }
        }
        
        public static string String188 {
            get {
                return ResourceManager.GetString("String188", resourceCulture);
            }
        }
        
        public static string String189 {
            get {
                return ResourceManager.GetString("String189", resourceCulture);
            }
        }
        
        public static string String19 {
            get {
                return ResourceManager.GetString("String19", resourceCulture);
            }
        }
        
        public static string String190 {
            get {
                return ResourceManager.GetString("String190", resourceCulture);
            }
        }
        
        public static string String191 {
            get {
                return ResourceManager.GetString("String191", resourceCulture);
            }
        }
        
        public static string String192 {
            get {
                return ResourceManager.GetString("String192", resourceCulture);
            }
        }
        
        public static string String193 {
            get {
                return ResourceManager.GetString("String193", resourceCulture);
            }
        }
        
        public static string String194 {
            get {
                return ResourceManager.GetString("String194", resourceCulture);
            }
        }
        
        public static string String195 {
            get {
                return ResourceManager.GetString("String195", resourceCulture);
            }
        }
        
        public static string String196 {
            get {
                return ResourceManager.GetString("String196", resourceCulture);
            }
        }
        
        public static string String197 {
            get {
                return ResourceManager.GetString("String197", resourceCulture);
            }
        }
        
        public static string String198 {
            get {
                return ResourceManager.GetString("String198", resourceCulture);
            }
        }
        
        public static string String199 {
            get {
                return ResourceManager.GetString("String199", resourceCulture);
            }
        }
        
        public static string String20 {
            get {
                return ResourceManager.GetString("String20", resourceCulture);
            }
        }
        
        public static string String200 {
            get {
                return ResourceManager.GetString("String200", resourceCulture);
            }
        }
        
        public static string String201 {
            get {
                return ResourceManager.GetString("String201", resourceCulture);
            }
        }
        
        public static string String202 {
            get {
                return ResourceManager.GetString("String202", resourceCulture);
            }
        }
        
        public static string String203 {
            get {
                return ResourceManager.GetString("String203", resourceCulture);
            }
        }
        
        public static string String204 {
            get {
                return ResourceManager.GetString("String204", resourceCulture);
            }
        }
        
        public static string String206 {
            get {
                return ResourceManager.GetString("String206", resourceCulture);
            }
        }
        
        public static string String207 {
            get {
                return ResourceManager.GetString("String207", resourceCulture);
            }
        }
        
        public static string String208 {
            get {
                return ResourceManager.GetString("String208", resourceCulture);
            }
        }
        
        public static string String209 {
            get {
                return ResourceManager.GetString("String209", resourceCulture);
            }
        }
        
        public static string String21 {
            get {
                return ResourceManager.GetString("String21", resourceCulture);
            }
        }
        
        public static string String210 {
            get {
                return ResourceManager.GetString("String210", resourceCulture);
            }
        }
        
        public static string String211 {
            get {
                return ResourceManager.GetString("String211", resourceCulture);
            }
        }
        
        public static string String212 {
            get {
                return ResourceManager.GetString("String212", resourceCulture);
            }
        }
        
        public static string String213 {
            get {
                return ResourceManager.GetString("String213", resourceCulture);
            }
        }
        
        public static string String214 {
            get {
                return ResourceManager.GetString("String214", resourceCulture);
            }
        }
        
        public static string String215 {
            get {
                return ResourceManager.GetString("String215", resourceCulture);
            }
        }
        
        public static string String216 {
            get {
                return ResourceManager.GetString("String216", resourceCulture);
            }
        }
        
        public static string String217 {
            get {
                return ResourceManager.GetString("String217", resourceCulture);
            }
        }
        
        public static string String218 {
            get {
                return ResourceManager.GetString("String218", resourceCulture);
            }
        }
        
        public static string String219 {
            get {
                return ResourceManager.GetString("String219", resourceCulture);
            }
        }
        
        public static string String22 {
            get {
                return ResourceManager.GetString("String22", resourceCulture);
            }
        }
        
        public static string String220 {
            get {
                return ResourceManager.GetString("String220", resourceCulture);
            }
        }
        
        public static string String221 {
            get {
                return ResourceManager.GetString("String221", resourceCulture);
            }
        }
        
        public static string String222 {
            get {
                return ResourceManager.GetString("String222", resourceCulture);
            }
        }
        
        public static string String223 {
            get {
                return ResourceManager.GetString("String223", resourceCulture);
            }
        }
        
        public static string String224 {
            get {
                return ResourceManager.GetString("String224", resourceCulture);
            }
        }
        
        public static string String225 {
            get {
                return ResourceManager.GetString("String225", resourceCulture);
            }
        }
        
        public static string String226 {
            get {
                return ResourceManager.GetString("String226", resourceCulture);
            }
        }
        
        public static string String227 {
            get {
                return ResourceManager.GetString("String227", resourceCulture);
            }
        }
        
        public static string String228 {
            get {
                return ResourceManager.GetString("String228", resourceCulture);
            }
        }
        
        public static string String229 {
            get {
                return ResourceManager.GetString("String229", resourceCulture);
            }
        }
        
        public static string String23 {
            get {
                return ResourceManager.GetString("String23", resourceCulture);
            }
        }
        
        public static string String230 {
            get {
                return ResourceManager.GetString("String230", resourceCulture);
            }
        }
        
        public static string String231 {
            get {
                return ResourceManager.GetString("String231", resourceCulture);
            }
        }
        
        public static string String232 {
            get {
                return ResourceManager.GetString("String232", resourceCulture);
            }
        }
        
        public static string String233 {
            get {
                return ResourceManager.GetString("String233", resourceCulture);
            }
        }
        
        public static string String234 {
            get {
                return ResourceManager.GetString("String234", resourceCulture);
            }
        }
        
        public static string String235 {
            get {
                return ResourceManager.GetString("String235", resourceCulture);
            }
        }
        
        public static string String236 {
            get {
                return ResourceManager.GetString("String236", resourceCulture);
            }
        }
        
        public static string String237 {
            get {
                return ResourceManager.GetString("String237", resourceCulture);
            }
        }
        
        public static string String238 {
            get {
                return ResourceManager.GetString("String238", resourceCulture);
            }
        }
        
        public static string String239 {
            get {
                return ResourceManager.GetString("String239", resourceCulture);
            }
        }
        
        public static string String24 {
            get {
                return ResourceManager.GetString("String24", resourceCulture);
            }
        }
        
        public static string String240 {
            get {
                return ResourceManager.GetString("String240", resourceCulture);
            }
        }
        
        public static string String241 {
            get {
                return ResourceManager.GetString("String241", resourceCulture);
            }
        }
        
        public static string String242 {
            get {
                return ResourceManager.GetString("String242", resourceCulture);
            }
        }
        
        public static string String243 {
            get {
                return ResourceManager.GetString("String243", resourceCulture);
            }
        }
        
        public static string String244 {
            get {
                return ResourceManager.GetString("String244", resourceCulture);
            }
        }
        
        public static string String245 {
            get {
                return ResourceManager.GetString("String245", resourceCulture);
            }
        }
        
        public static string String246 {
            get {
                return ResourceManager.GetString("String246", resourceCulture);
            }
        }
        
        public static string String247 {
            get {
                return ResourceManager.GetString("String247", resourceCulture);
            }
        }
        
        public static string String248 {
            get {
                return ResourceManager.GetString("String248", resourceCulture);
            }
        }
        
        public static string String25 {
            get {
                return ResourceManager.GetString("String25", resourceCulture);
            }
        }
        
        public static string String250 {
            get {
                return ResourceManager.GetString("String250", resourceCulture);
            }
        }
        
        public static string String251 {
            get {
                return ResourceManager.GetString("String251", resourceCulture);
            }
        }
        
        public static string String252 {
            get {
                return ResourceManager.GetString("String252", resourceCulture);
            }
        }
        
        public static string String253 {
            get {
                return ResourceManager.GetString("String253", resourceCulture);
            }
        }
        
        public static string String254 {
            get {
                return ResourceManager.GetString("String254", resourceCulture);
            }
        }
        
        public static string String255 {
            get {
                return ResourceManager.GetString("String255", resourceCulture);
            }
        }
        
        public static string String256 {
            get {
                return ResourceManager.GetString("String256", resourceCulture);
            }
        }
        
        public static string String257 {
            get {
                return ResourceManager.GetString("String257", resourceCulture);
            }
        }
        
        public static string String258 {
            get {
                return ResourceManager.GetString("String258", resourceCulture);
            }
        }
        
        public static string String259 {
            get {
                return ResourceManager.GetString("String259", resourceCulture);
            }
        }
        
        public static string String26 {
            get {
                return ResourceManager.GetString("String26", resourceCulture);
            }
        }
        
        public static string String260 {
            get {
                return ResourceManager.GetString("String260", resourceCulture);
            }
        }
        
        public static string String261 {
            get {
                return ResourceManager.GetString("String261", resourceCulture);
            }
        }
        
        public static string String262 {
            get {
                return ResourceManager.GetString("String262", resourceCulture);
            }
        }
        
        public static string String263 {
            get {
                return ResourceManager.GetString("String263", resourceCulture);
            }
        }
        
        public static string String264 {
            get {
                return ResourceManager.GetString("String264", resourceCulture);
            }
        }
        
        public static string String265 {
            get {
                return ResourceManager.GetString("String265", resourceCulture);
            }
        }
        
        public static string String266 {
            get {
                return ResourceManager.GetString("String266", resourceCulture);
            }
        }
        
        public static string String267 {
            get {
                return ResourceManager.GetString("String267", resourceCulture);
            }
        }
        
        public static string String268 {
            get {
                return ResourceManager.GetString("String268", resourceCulture);
            }
        }
        
        public static string String269 {
            get {
                return ResourceManager.GetString("String269", resourceCulture);
            }
        }
        
        public static string String27 {
            get {
                return ResourceManager.GetString("String27", resourceCulture);
            }
        }
        
        public static string String270 {
            get {
                return ResourceManager.GetString("String270", resourceCulture);
            }
        }
        
        public static string String271 {
            get {
                return ResourceManager.GetString("String271", resourceCulture);
            }
        }
        
        public static string String272 {
            get {
                return ResourceManager.GetString("String272", resourceCulture);
            }
        }
        
        public static string String273 {
            get {
                return ResourceManager.GetString("String273", resourceCulture);
            }
        }
        
        public static string String274 {
            get {
                return ResourceManager.GetString("String274", resourceCulture);
            }
        }
        
        public static string String275 {
            get {
                return ResourceManager.GetString("String275", resourceCulture);
            }
        }
        
        public static string String276 {
            get {
                return ResourceManager.GetString("String276", resourceCulture);
            }
        }
        
        public static string String277 {
            get {
                return ResourceManager.GetString("String277", resourceCulture);
            }
        }
        
        public static string String278 {
            get {
                return ResourceManager.GetString("String278", resourceCulture);
            }
        }
        
        public static string String279 {
            get {
                return ResourceManager.GetString("String279", resourceCulture);
            }
        }
        
        public static string String28 {
            get {
                return ResourceManager.GetString("String28", resourceCulture);
            }
        }
        
        public static string String280 {
            get {
                return ResourceManager.GetString("String280", resourceCulture);
            }
        }
        
        public static string String281 {
            get {
                return ResourceManager.GetString("String281", resourceCulture);
            }
        }
        
        public static string String282 {
            get {
                return ResourceManager.GetString("String282", resourceCulture);
            }
        }
        
        public static string String283 {
            get {
                return ResourceManager.GetString("String283", resourceCulture);
            }
        }
        
        public static string String284 {
            get {
                return ResourceManager.GetString("String284", resourceCulture);
            }
        }
        
        public static string String285 {
            get {
                return ResourceManager.GetString("String285", resourceCulture);
            }
        }
        
        public static string String286 {
            get {
                return ResourceManager.GetString("String286", resourceCulture);
            }
        }
        
        public static string String287 {
            get {
                return ResourceManager.GetString("String287", resourceCulture);
            }
        }
        
        public static string String288 {
            get {
                return ResourceManager.GetString("String288", resourceCulture);
            }
        }
        
        public static string String289 {
            get {
                return ResourceManager.GetString("String289", resourceCulture);
            }
        }
        
        public static string String29 {
            get {
                return ResourceManager.GetString("String29", resourceCulture);
            }
        }
        
        public static string String290 {
            get {
                return ResourceManager.GetString("String290", resourceCulture);
            }
        }
        
        public static string String291 {
            get {
                return ResourceManager.GetString("String291", resourceCulture);
            }
        }
        
        public static string String292 {
            get {
                return ResourceManager.GetString("String292", resourceCulture);
            }
        }
        
        public static string String293 {
            get {
                return ResourceManager.GetString("String293", resourceCulture);
            }
        }
        
        public static string String294 {
            get {
                return ResourceManager.GetString("String294", resourceCulture);
            }
        }
        
        public static string String295 {
            get {
                return ResourceManager.GetString("String295", resourceCulture);
            }
        }
        
        public static string String296 {
            get {
                return ResourceManager.GetString("String296", resourceCulture);
            }
        }
        
        public static string String297 {
            get {
                return ResourceManager.GetString("String297", resourceCulture);
            }
        }
        
        public static string String298 {
            get {
                return ResourceManager.GetString("String298", resourceCulture);
            }
        }
        
        public static string String299 {
            get {
                return ResourceManager.GetString("String299", resourceCulture);
            }
        }
        
        public static string String3 {
            get {
                return ResourceManager.GetString("String3", resourceCulture);
            }
        }
        
        public static string String30 {
            get {
                return ResourceManager.GetString("String30", resourceCulture);
            }
        }
        
        public static string String300 {
            get {
                return ResourceManager.GetString("String300", resourceCulture);
            }
        }
        
        public static string String301 {
            get {
                return ResourceManager.GetString("String301", resourceCulture);
            }
        }
        
        public static string String302 {
            get {
                return ResourceManager.GetString("String302", resourceCulture);
            }
        }
        
        public static string String303 {
            get {
                return ResourceManager.GetString("String303", resourceCulture);
            }
        }
        
        public static string String304 {
            get {
                return ResourceManager.GetString("String304", resourceCulture);
            }
        }
        
        public static string String305 {
            get {
                return ResourceManager.GetString("String305", resourceCulture);
            }
        }
        
        public static string String306 {
            get {
                return ResourceManager.GetString("String306", resourceCulture);
            }
        }
        
        public static string String307 {
            get {
                return ResourceManager.GetString("String307", resourceCulture);
            }
        }
        
        public static string String308 {
            get {
                return ResourceManager.GetString("String308", resourceCulture);
            }
        }
        
        public static string String309 {
            get {
                return ResourceManager.GetString("String309", resourceCulture);
            }
        }
        
        public static string String31 {
            get {
                return ResourceManager.GetString("String31", resourceCulture);
            }
        }
        
        public static string String310 {
            get {
                return ResourceManager.GetString("String310", resourceCulture);
            }
        }
        
        public static string String311 {
            get {
                return ResourceManager.GetString("String311", resourceCulture);
            }
        }
        
        public static string String312 {
            get {
                return ResourceManager.GetString("String312", resourceCulture);
            }
        }
        
        public static string String313 {
            get {
                return ResourceManager.GetString("String313", resourceCulture);
            }
        }
        
        public static string String314 {
            get {
                return ResourceManager.GetString("String314", resourceCulture);
            }
        }
        
        public static string String315 {
            get {
                return ResourceManager.GetString("String315", resourceCulture);
            }
        }
        
        public static string String316 {
            get {
                return ResourceManager.GetString("String316", resourceCulture);
            }
        }
        
        public static string String317 {
            get {
                return ResourceManager.GetString("String317", resourceCulture);
            }
        }
        
        public static string String318 {
            get {
                return ResourceManager.GetString("String318", resourceCulture);
            }
        }
        
        public static string String319 {
            get {
                return ResourceManager.GetString("String319", resourceCulture);
            }
        }
        
        public static string String32 {
            get {
                return ResourceManager.GetString("String32", resourceCulture);
            }
        }
        
        public static string String320 {
            get {
                return ResourceManager.GetString("String320", resourceCulture);
            }
        }
        
        public static string String321 {
            get {
                return ResourceManager.GetString("String321", resourceCulture);
            }
        }
        
        public static string String322 {
            get {
                return ResourceManager.GetString("String322", resourceCulture);
            }
        }
        
        public static string String323 {
            get {
                return ResourceManager.GetString("String323", resourceCulture);
            }
        }
        
        public static string String324 {
            get {
                return ResourceManager.GetString("String324", resourceCulture);
            }
        }
        
        public static string String325 {
            get {
                return ResourceManager.GetString("String325", resourceCulture);
            }
        }
        
        public static string String326 {
            get {
                return ResourceManager.GetString("String326", resourceCulture);
            }
        }
        
        public static string String327 {
            get {
                return ResourceManager.GetString("String327", resourceCulture);
            }
        }
        
        public static string String328 {
            get {
                return ResourceManager.GetString("String328", resourceCulture);
            }
        }
        
        public static string String329 {
            get {
                return ResourceManager.GetString("String329", resourceCulture);
            }
        }
        
        public static string String33 {
            get {
                return ResourceManager.GetString("String33", resourceCulture);
            }
        }
        
        public static string String330 {
            get {
                return ResourceManager.GetString("String330", resourceCulture);
            }
        }
        
        public static string String331 {
            get {
                return ResourceManager.GetString("String331", resourceCulture);
            }
        }
        
        public static string String332 {
            get {
                return ResourceManager.GetString("String332", resourceCulture);
            }
        }
        
        public static string String333 {
            get {
                return ResourceManager.GetString("String333", resourceCulture);
            }
        }
        
        public static string String334 {
            get {
                return ResourceManager.GetString("String334", resourceCulture);
            }
        }
        
        public static string String335 {
            get {
                return ResourceManager.GetString("String335", resourceCulture);
            }
        }
        
        public static string String336 {
            get {
                return ResourceManager.GetString("String336", resourceCulture);
            }
        }
        
        public static string String337 {
            get {
                return ResourceManager.GetString("String337", resourceCulture);
            }
        }
        
        public static string String338 {
            get {
                return ResourceManager.GetString("String338", resourceCulture);
            }
        }
        
        public static string String339 {
            get {
                return ResourceManager.GetString("String339", resourceCulture);
            }
        }
        
        public static string String34 {
            get {
                return ResourceManager.GetString("String34", resourceCulture);
            }
        }
        
        public static string String340 {
            get {
                return ResourceManager.GetString("String340", resourceCulture);
            }
        }
        
        public static string String341 {
            get {
                return ResourceManager.GetString("String341", resourceCulture);
            }
        }
        
        public static string String342 {
            get {
                return ResourceManager.GetString("String342", resourceCulture);
            }
        }
        
        public static string String343 {
            get {
                return ResourceManager.GetString("String343", resourceCulture);
            }
        }
        
        public static string String344 {
            get {
                return ResourceManager.GetString("String344", resourceCulture);
            }
        }
        
        public static string String345 {
            get {
                return ResourceManager.GetString("String345", resourceCulture);
            }
        }
        
        public static string String346 {
            get {
                return ResourceManager.GetString("String346", resourceCulture);
            }
        }
        
        public static string String347 {
            get {
                return ResourceManager.GetString("String347", resourceCulture);
            }
        }
        
        public static string String348 {
            get {
                return ResourceManager.GetString("String348", resourceCulture);
            }
        }
        
        public static string String349 {
            get {
                return ResourceManager.GetString("String349", resourceCulture);
            }
        }
        
        public static string String35 {
            get {
                return ResourceManager.GetString("String35", resourceCulture);
            }
        }
        
        public static string String350 {
            get {
                return ResourceManager.GetString("String350", resourceCulture);
            }
        }
        
        public static string String351 {
            get {
                return ResourceManager.GetString("String351", resourceCulture);
            }
        }
        
        public static string String352 {
            get {
                return ResourceManager.GetString("String352", resourceCulture);
            }
        }
        
        public static string String353 {
            get {
                return ResourceManager.GetString("String353", resourceCulture);
            }
        }
        
        public static string String354 {
            get {
                return ResourceManager.GetString("String354", resourceCulture);
            }
        }
        
        public static string String355 {
            get {
                return ResourceManager.GetString("String355", resourceCulture);
            }
        }
        
        public static string String356 {
            get {
                return ResourceManager.GetString("String356", resourceCulture);
            }
        }
        
        public static string String357 {
            get {
                return ResourceManager.GetString("String357", resourceCulture);
            }
        }
        
        public static string String358 {
            get {
                return ResourceManager.GetString("String358", resourceCulture);
            }
        }
        
        public static string String359 {
            get {
                return ResourceManager.GetString("String359", resourceCulture);
            }
        }
        
        public static string String36 {
            get {
                return ResourceManager.GetString("String36", resourceCulture);
            }
        }
        
        public static string String360 {
            get {
                return ResourceManager.GetString("String360", resourceCulture);
            }
        }
        
        public static string String361 {
            get {
                return ResourceManager.GetString("String361", resourceCulture);
            }
        }
        
        public static string String362 {
            get {
                return ResourceManager.GetString("String362", resourceCulture);
            }
        }
        
        public static string String363 {
            get {
                return ResourceManager.GetString("String363", resourceCulture);
            }
        }
        
        public static string String364 {
            get {
                return ResourceManager.GetString("String364", resourceCulture);
            }
        }
        
        public static string String365 {
            get {
                return ResourceManager.GetString("String365", resourceCulture);
            }
        }
        
        public static string String366 {
            get {
                return ResourceManager.GetString("String366", resourceCulture);
            }
        }
        
        public static string String367 {
            get {
                return ResourceManager.GetString("String367", resourceCulture);
            }
        }
        
        public static string String368 {
            get {
                return ResourceManager.GetString("String368", resourceCulture);
            }
        }
        
        public static string String369 {
            get {
                return ResourceManager.GetString("String369", resourceCulture);
            }
        }
        
        public static string String37 {
            get {
                return ResourceManager.GetString("String37", resourceCulture);
            }
        }
        
        public static string String370 {
            get {
                return ResourceManager.GetString("String370", resourceCulture);
            }
        }
        
        public static string String371 {
            get {
                return ResourceManager.GetString("String371", resourceCulture);
            }
        }
        
        public static string String372 {
            get {
                return ResourceManager.GetString("String372", resourceCulture);
            }
        }
        
        public static string String373 {
            get {
                return ResourceManager.GetString("String373", resourceCulture);
            }
        }
        
        public static string String374 {
            get {
                return ResourceManager.GetString("String374", resourceCulture);
            }
        }
        
        public static string String375 {
            get {
                return ResourceManager.GetString("String375", resourceCulture);
            }
        }
        
        public static string String376 {
            get {
                return ResourceManager.GetString("String376", resourceCulture);
            }
        }
        
        public static string String377 {
            get {
                return ResourceManager.GetString("String377", resourceCulture);
            }
        }
        
        public static string String378 {
            get {
                return ResourceManager.GetString("String378", resourceCulture);
            }
        }
        
        public static string String379 {
            get {
                return ResourceManager.GetString("String379", resourceCulture);
            }
        }
        
        public static string String38 {
            get {
                return ResourceManager.GetString("String38", resourceCulture);
            }
        }
        
        public static string String380 {
            get {
                return ResourceManager.GetString("String380", resourceCulture);
            }
        }
        
        public static string String381 {
            get {
                return ResourceManager.GetString("String381", resourceCulture);
            }
        }
        
        public static string String382 {
            get {
                return ResourceManager.GetString("String382", resourceCulture);
            }
        }
        
        public static string String383 {
            get {
                return ResourceManager.GetString("String383", resourceCulture);
            }
        }
        
        public static string String384 {
            get {
                return ResourceManager.GetString("String384", resourceCulture);
            }
        }
        
        public static string String385 {
            get {
                return ResourceManager.GetString("String385", resourceCulture);
            }
        }
        
        public static string String386 {
            get {
                return ResourceManager.GetString("String386", resourceCulture);
            }
        }
        
        public static string String387 {
            get {
                return ResourceManager.GetString("String387", resourceCulture);
            }
        }
        
        public static string String388 {
            get {
                return ResourceManager.GetString("String388", resourceCulture);
            }
        }
        
        public static string String389 {
            get {
                return ResourceManager.GetString("String389", resourceCulture);
            }
        }
        
        public static string String39 {
            get {
                return ResourceManager.GetString("String39", resourceCulture);
            }
        }
        
        public static string String390 {
            get {
                return ResourceManager.GetString("String390", resourceCulture);
            }
        }
        
        public static string String391 {
            get {
                return ResourceManager.GetString("String391", resourceCulture);
            }
        }
        
        public static string String392 {
            get {
                return ResourceManager.GetString("String392", resourceCulture);
            }
        }
        
        public static string String393 {
            get {
                return ResourceManager.GetString("String393", resourceCulture);
            }
        }
        
        public static string String394 {
            get {
                return ResourceManager.GetString("String394", resourceCulture);
            }
        }
        
        public static string String395 {
            get {
                return ResourceManager.GetString("String395", resourceCulture);
            }
        }
        
        public static string String396 {
            get {
                return ResourceManager.GetString("String396", resourceCulture);
            }
        }
        
        public static string String397 {
            get {
                return ResourceManager.GetString("String397", resourceCulture);
            }
        }
        
        public static string String398 {
            get {
                return ResourceManager.GetString("String398", resourceCulture);
            }
        }
        
        public static string String399 {
            get {
                return ResourceManager.GetString("String399", resourceCulture);
            }
        }
        
        public static string String4 {
            get {
                return ResourceManager.GetString("String4", resourceCulture);
            }
        }
        
        public static string String40 {
            get {
                return ResourceManager.GetString("String40", resourceCulture);
            }
        }
        
        public static string String400 {
            get {
                return ResourceManager.GetString("String400", resourceCulture);
            }
        }
        
        public static string String401 {
            get {
                return ResourceManager.GetString("String401", resourceCulture);
            }
        }
        
        public static string String402 {
            get {
                return ResourceManager.GetString("String402", resourceCulture);
            }
        }
        
        public static string String403 {
            get {
                return ResourceManager.GetString("String403", resourceCulture);
            }
        }
        
        public static string String404 {
            get {
                return ResourceManager.GetString("String404", resourceCulture);
            }
        }
        
        public static string String405 {
            get {
                return ResourceManager.GetString("String405", resourceCulture);
            }
        }
        
        public static string String406 {
            get {
                return ResourceManager.GetString("String406", resourceCulture);
            }
        }
        
        public static string String407 {
            get {
                return ResourceManager.GetString("String407", resourceCulture);
            }
        }
        
        public static string String408 {
            get {
                return ResourceManager.GetString("String408", resourceCulture);
            }
        }
        
        public static string String409 {
            get {
                return ResourceManager.GetString("String409", resourceCulture);
            }
        }
        
        public static string String41 {
            get {
                return ResourceManager.GetString("String41", resourceCulture);
            }
        }
        
        public static string String410 {
            get {
                return ResourceManager.GetString("String410", resourceCulture);
            }
        }
        
        public static string String411 {
            get {
                return ResourceManager.GetString("String411", resourceCulture);
            }
        }
        
        public static string String412 {
            get {
                return ResourceManager.GetString("String412", resourceCulture);
            }
        }
        
        public static string String413 {
            get {
                return ResourceManager.GetString("String413", resourceCulture);
            }
        }
        
        public static string String414 {
            get {
                return ResourceManager.GetString("String414", resourceCulture);
            }
        }
        
        public static string String415 {
            get {
                return ResourceManager.GetString("String415", resourceCulture);
            }
        }
        
        public static string String416 {
            get {
                return ResourceManager.GetString("String416", resourceCulture);
            }
        }
        
        public static string String417 {
            get {
                return ResourceManager.GetString("String417", resourceCulture);
            }
        }
        
        public static string String418 {
            get {
                return ResourceManager.GetString("String418", resourceCulture);
            }
        }
        
        public static string String419 {
            get {
                return ResourceManager.GetString("String419", resourceCulture);
            }
        }
    }
}
